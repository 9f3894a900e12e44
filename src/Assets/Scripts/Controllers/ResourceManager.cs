/*
 * Loads every sprite from four Resources folders into one static table keyed by sprite name.
 * GetIcon and GetDefaultMissingIcon read that table, so LoadResources must finish before they are
 * used. Lookups of unknown names fall back to the sprite named NO_ICON, which must be among the
 * loaded sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class ResourceManager {

	public const string NO_ICON = "no-charm_24x24";

	private static Dictionary<string, Sprite> icons;

	/// <summary>
	/// Preload resources before game start
	/// </summary>
	public static IEnumerator LoadResources ()
	{
		// The table is rebuilt on every run, so calling this coroutine again replaces earlier
		// results.
		icons = new Dictionary<string, Sprite> ();

		var charms = Resources.LoadAll<Sprite> ("Charms");
		for (int i = 0; i < charms.Length; i++) {
			// Dictionary.Add throws on a duplicate key, so sprite names must be unique across all
			// four folders.
			icons.Add (charms [i].name, charms [i]);
		}
		// The coroutine yields one frame between folders, spreading the loading work across
		// frames.
		yield return new WaitForEndOfFrame ();

		var flashlights = Resources.LoadAll<Sprite> ("Flashlights");
		for (int i = 0; i < flashlights.Length; i++) {
			icons.Add (flashlights [i].name, flashlights [i]);
		}
		yield return new WaitForEndOfFrame ();

		var roomBanners = Resources.LoadAll<Sprite> ("RoomBanners");
		for (int i = 0; i < roomBanners.Length; i++) {
			icons.Add (roomBanners [i].name, roomBanners [i]);
		}
		yield return new WaitForEndOfFrame ();

		var treasures = Resources.LoadAll<Sprite> ("Treasures");
		for (int i = 0; i < treasures.Length; i++) {
			icons.Add (treasures [i].name, treasures [i]);
		}
	}

	/// <summary>
	/// Return preloaded sprite 
	/// </summary>
	/// <param name="p_iconName">name of the sprite</param>
	public static Sprite GetIcon (string p_iconName)
	{
		// A missing name logs a warning and returns the placeholder sprite. A table without
		// NO_ICON throws here instead.
		if (!icons.ContainsKey (p_iconName)) {
			DebugConsole.LogWarningFormat ("Could not find sprite {0}.", p_iconName);
			return icons[NO_ICON];
		}
		return icons[p_iconName];
	}

	public static Sprite GetDefaultMissingIcon ()
	{
		return icons [NO_ICON];
	}
}
