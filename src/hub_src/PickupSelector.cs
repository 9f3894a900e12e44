/*
 * Gives a weighted picker a pickup's drop chance times the run's multiplier for its kind, or times
 * 1 for other kinds or when there is no game state.
 */
using GameDataEditor;
using Selectionator;

public class PickupSelector : ISelectable
{
	public GDEPickupData data;
	public GameController gameController;

	public float SelectionWeight
	{
		get { return data.dropChance * dropMultiplier; }
		set
		{
			float l_multiplier = dropMultiplier;
			// Setting divides the multiplier back out: a weight of 0.6 at multiplier 2 stores 0.3;
			// at a multiplier of 0 or less, the value is stored as is.
			data.dropChance = l_multiplier > 0 ? value / l_multiplier : value;
		}
	}

	float dropMultiplier
	{
		get
		{
			if (gameController == null || gameController.gameState == null)
			{
				return 1f;
			}
			GameState l_state = gameController.gameState;
			if (data.Key == GDEItemKeys.Pickup_heart)
			{
				return l_state.heartDropMultiplier;
			}
			if (data.Key == GDEItemKeys.Pickup_soulHeart)
			{
				return l_state.soulHeartDropMultiplier;
			}
			if (data.Key == GDEItemKeys.Pickup_smallSoul)
			{
				return l_state.soulDropMultiplier;
			}
			if (data.Key == GDEItemKeys.Pickup_ectoplasm)
			{
				return l_state.ectoplasmDropMultiplier;
			}
			return 1f;
		}
	}
}
