using System;

[Serializable]
public class LaunchSaleData
{
	public const int SALE_HOURS = 72;

	//ticks of the moment the sale ends
	public long timeLeft;
	public bool purchased;
	public bool disabled;
	//how many visits of the flashlight screen until the sale popup shows again
	public int disableCount;

	public void initialize()
	{
		if (timeLeft <= 0)
		{
			timeLeft = DateTime.Now.AddHours(SALE_HOURS).Ticks;
		}
	}

	public bool available()
	{
		return !purchased && !disabled && timeLeft - DateTime.Now.Ticks > 0;
	}
}
