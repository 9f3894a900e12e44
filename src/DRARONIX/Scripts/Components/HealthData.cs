using System;

[Serializable]
public class HealthData {
	public int maxHealth;
	public int currentHealth;
	//soul heart points, spent before the hearts
	public int currentArmor;
}
