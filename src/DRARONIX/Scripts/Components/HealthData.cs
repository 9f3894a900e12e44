using System;

// A health value in heart points (GameSettings.HEART_HEALTH_VALUE points to a heart), as the heart containers show it.
[Serializable]
public class HealthData {
	public int maxHealth;
	public int currentHealth;
	//soul heart points, spent before the hearts
	public int currentArmor;
}
