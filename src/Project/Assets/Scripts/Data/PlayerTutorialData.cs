using System;

[Serializable]
public class PlayerTutorialData
{
	//the first run is the gameplay tutorial, the first visit to the charm menu the charm tutorial
	public bool tutorialGameplayFinished;
	public bool tutorialCharmFinished;
}
