using UnityEngine;

public class TutorialRoom : NormalRoom
{
}
