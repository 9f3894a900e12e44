/*
 * Builds a shareable image by downloading a background for a given room and drawing pixel text and
 * icons onto it. Text comes from a sprite font, and icons come from ResourceManager. With an
 * active game state, the image shows the soul total, the current flashlight with its charms, and
 * the equipped treasures. Without a game state, it shows a sample clear time and sample items and
 * can preview the result in a debug image. All drawing writes to m_shareTexture one pixel at a
 * time, and the final Apply uploads the result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShareController : CnCController {

	public UISpriteFont m_font;
	public Texture2D m_soulIcon;
	public Texture2D m_flashlightSlot;
	public Texture2D m_treasureSlot;
	public Texture2D m_charmSlot;
	public UnityEngine.UI.Image m_debugImage;

	[HideInInspector]
	public Texture2D m_shareTexture;

	/// <summary>
	/// Indexed by share room number. It is filled in OnApplicationStart, so downloads before that
	/// point find no array.
	/// </summary>
	private string[] m_shareImageUrls;

	public ShareController(){
	}

	public override void OnApplicationStart(){
		// Fourteen entries, so valid room numbers run from 0 to 13.
		m_shareImageUrls = new string[] {
			"https://i.imgur.com/ibuqtHn.png",
			"https://i.imgur.com/BKUIAhJ.png",
			"https://i.imgur.com/zTW3H6F.png",
			"https://i.imgur.com/N2nWcrk.png",
			"https://i.imgur.com/6vHrefR.png",
			"https://i.imgur.com/joQNVaV.png",
			"https://i.imgur.com/qyTmwcQ.png",
			"https://i.imgur.com/YQDgpzP.png",
			"https://i.imgur.com/hXvVgZl.png",
			"https://i.imgur.com/qvocPjW.png",
			"https://i.imgur.com/rR74abK.png",
			"https://i.imgur.com/MZhKe05.png",
			"https://i.imgur.com/GPbtsZm.png",
			"https://i.imgur.com/adyeOcE.png"
		};
	}

	/// <summary>
	/// A room outside the array bounds throws before any download starts.
	/// </summary>
	public IEnumerator DownloadShareAndApplyImage (int p_shareRoom) {
		string url = m_shareImageUrls [p_shareRoom];
		var www = new WWW(url);

		// Polls once per frame until the request finishes, without blocking the main thread.
		while (!www.isDone)
			yield return null;

		// On a download error, the request is disposed and the coroutine stops, leaving
		// m_shareTexture as it was.
		if (!string.IsNullOrEmpty(www.error)) {
			www.Dispose();
			yield break;
		}
		// The 1x1 texture is resized by LoadImageIntoTexture to match the downloaded image.
		m_shareTexture = new Texture2D(1, 1);
		www.LoadImageIntoTexture(m_shareTexture);
		// Point filtering keeps the pixel-art edges sharp when the image is scaled.
		m_shareTexture.filterMode = FilterMode.Point;
		if (m_gameController.gameState == null) {
			// With no game state, a sample time of 2 days, 2 hours, 34 minutes and 58 seconds is
			// drawn.
			applyClearTime (new System.TimeSpan (2, 2, 34, 58));
			applyCharmDetails ();
			applyTreasureDetails ();
			// Apply must come after all SetPixel calls, because only it uploads the edited pixels
			// for display.
			m_shareTexture.Apply ();
			if (m_debugImage) {
				m_debugImage.sprite = m_shareTexture.ToSprite ();
			}
		} else {
			applySouls (m_gameController.gameState.totalSoulsCollected);
			applyCharmDetails ();
			applyTreasureDetails ();
			m_shareTexture.Apply ();
		}
		www.Dispose(); 
	}

	/// <summary>
	/// Draws the time centered horizontally, with its baseline 27 pixels up from the bottom edge.
	/// Unity pixel coordinates start at the bottom-left.
	/// </summary>
	private void applyClearTime(System.TimeSpan p_clearTime){
		string timeString = string.Empty;
		// The day field appears only when days are above zero. The sample time formats as
		// 02:02:34:58:00, 14 characters long. Milliseconds can take three digits.
		if (p_clearTime.Days > 0) {
			timeString = string.Format ("{0:D2}:{1:D2}:{2:D2}:{3:D2}:{4:D2}", p_clearTime.Days, p_clearTime.Hours, p_clearTime.Minutes, p_clearTime.Seconds, p_clearTime.Milliseconds);
		} else {
			timeString = string.Format ("{0:D2}:{1:D2}:{2:D2}:{3:D2}", p_clearTime.Hours, p_clearTime.Minutes, p_clearTime.Seconds, p_clearTime.Milliseconds);
		}
		Sprite sprite = m_font.GetSprite (timeString [0].ToString ());
		// The width is estimated from the first glyph's width, with room for one extra glyph. For
		// 14 characters of width 8, that gives 120 pixels.
		int overallWidth = ((int)sprite.textureRect.width) * (timeString.Length+1);
		int yOrigin = 27;
		// Subtracting half the estimated width from the texture's center, then adding half a
		// glyph, places the text roughly centered.
		int xOrigin = (m_shareTexture.width / 2) - (overallWidth / 2) + ((int)sprite.textureRect.width/2);

		Color col = Color.white;

		int yCursor = yOrigin;
		int xCursor = xOrigin;

		for(int i = 0; i < timeString.Length; ++i){
			Sprite s = m_font.GetSprite (timeString [i].ToString ());
			// Each glyph is copied column by column from its rectangle in the font texture.
			// xCursor advances once per column, so glyphs sit side by side with no gap.
			for(int x = (int)s.textureRect.x; x < (int)s.textureRect.x + s.textureRect.width; ++x){
				for(int y = (int)s.textureRect.y; y < (int)s.textureRect.y + s.textureRect.height; ++y){
					col = s.texture.GetPixel (x, y);
					// Transparent font pixels are skipped, so the downloaded background shows
					// through around the glyphs.
					if (col.a <= 0) {
						continue;
					}
					yCursor = yOrigin + y - (int)s.textureRect.y;
					m_shareTexture.SetPixel (xCursor, yCursor, col);
				}
				xCursor++;
			}
		}
	}

	/// <summary>
	/// Draws the digits the same way as applyClearTime, without the half-glyph shift, then draws
	/// the soul icon immediately after the last digit.
	/// </summary>
	private void applySouls(int p_soulCount){
		string tString = p_soulCount.ToString ();
		Sprite startingSprite = m_font.GetSprite (tString [0].ToString ());

		// The extra glyph width leaves space for the soul icon when centering. For example, 12345
		// with 8-pixel glyphs reserves 48 pixels.
		int overallWidth = ((int)startingSprite.textureRect.width) * (tString.Length+1);
		int yOrigin = 27;
		int xOrigin = (m_shareTexture.width / 2) - (overallWidth / 2);

		Color col = Color.white;

		int yCursor = yOrigin;
		int xCursor = xOrigin;

		for(int i = 0; i < tString.Length; ++i){
			Sprite s = m_font.GetSprite (tString [i].ToString ());
			for(int x = (int)s.textureRect.x; x < (int)s.textureRect.x + s.textureRect.width; ++x){
				for(int y = (int)s.textureRect.y; y < (int)s.textureRect.y + s.textureRect.height; ++y){
					col = s.texture.GetPixel (x, y);
					if (col.a <= 0) {
						continue;
					}
					yCursor = yOrigin + y - (int)s.textureRect.y;
					m_shareTexture.SetPixel (xCursor, yCursor, col);
				}
				xCursor++;
			}
		}
			

		// Continues from where the digits ended, so the icon's left edge touches the last digit.
		// The icon is bottom-aligned at the same baseline.
		for (int x = 0; x < m_soulIcon.width; ++x) {
			for (int y = 0; y < m_soulIcon.height; ++y) {
				col = m_soulIcon.GetPixel (x, y);
				if (col.a <= 0) {
					continue;
				}
				yCursor = yOrigin + y;
				m_shareTexture.SetPixel (xCursor, yCursor, col);
			}
			xCursor++; 
		}

	}

	/// <summary>
	/// Draws treasure slot backgrounds in a grid starting at x 252, with rows stepping downward
	/// from y 182. It then draws each equipped treasure's icon over its slot.
	/// </summary>
	private void applyTreasureDetails(){
		List<string> equipedTreasure = null;
		if (m_gameController.gameState != null) {
			equipedTreasure = m_gameController.gameState.equipedTreasures;
		} else {
			equipedTreasure = new List<string> {
				"UndeadCurse",
				"HolyCurse",
				"DevilsBargain",
				"SoulTaffy"
			};
		}
		int xOrigin = 252;
		int pixelSeperationX = 4;
		int pixelSeperationY = 4;
		int yOrigin = 182;
		// Up to five treasures use one column at x 252. More than five use two columns, shifted
		// half a slot step left and right. With 20-pixel slots, the columns sit at 240 and 264.
		int slotXStart = equipedTreasure.Count <= 5 ? xOrigin : xOrigin - ((m_treasureSlot.width + pixelSeperationX) / 2);
		// Five empty slots are drawn for one column, or ten for two, whatever the actual treasure
		// count.
		int times = equipedTreasure.Count <= 5 ? 5 : 10;
		Color backCol = Color.white;
		int xCursor = slotXStart;
		int yCursor = yOrigin;
		int index = 0;

		for(int i = 0; i < times; ++i){
			// At the sixth slot, the row counter restarts and drawing moves to the right-hand
			// column.
			if (i == 5) {
				index = 0;
				slotXStart = xOrigin + ((m_treasureSlot.width + pixelSeperationX) / 2);
			}
			for(int x = 0; x < m_treasureSlot.width; ++x){
				for(int y = 0; y < m_treasureSlot.height; ++y){
					backCol = m_treasureSlot.GetPixel (x, y);
					if (backCol.a <= 0) {
						continue;
					}
					xCursor = slotXStart + x;
					// Each row steps down by the slot width plus 4 pixels. With 20-pixel slots,
					// rows sit at y 182, 158, 134, 110 and 86.
					yCursor = yOrigin + y - (m_treasureSlot.width + pixelSeperationY) * index;
					m_shareTexture.SetPixel (xCursor, yCursor, backCol);
				}
			}
			index++;
		}
			
		index = 0;
		// The icon pass repeats the slot layout, so each icon lands exactly on its slot. A
		// treasure past the tenth would continue below the right-hand column.
		slotXStart = equipedTreasure.Count <= 5 ? xOrigin : xOrigin - ((m_treasureSlot.width + pixelSeperationX) / 2);
		for (int i = 0; i < equipedTreasure.Count; ++i) {
			if (i == 5) {
				index = 0;
				slotXStart = xOrigin + ((m_treasureSlot.width + pixelSeperationX) / 2);
			}

			// Each icon name comes from the treasure's game data, so a missing icon falls back to
			// ResourceManager's placeholder sprite.
			GameDataEditor.GDETreasureData treasureData = new GameDataEditor.GDETreasureData (equipedTreasure[i]);
			Sprite treasureSprite = ResourceManager.GetIcon (treasureData.icon);
			for (int x = 0; x < treasureSprite.texture.width; ++x) {
				for (int y = 0; y < treasureSprite.texture.height; ++y) {
					backCol = treasureSprite.texture.GetPixel (x, y);
					if (backCol.a <= 0) {
						continue;
					}
					xCursor = slotXStart + x;
					yCursor = yOrigin + y - (m_treasureSlot.width + pixelSeperationY) * index;
					m_shareTexture.SetPixel (xCursor, yCursor, backCol);
				}
			}
			index++;
		}
	}

	/// <summary>
	/// Draws a column of five slots at x 22, starting at y 182. The top slot uses the flashlight
	/// background and the rest use the charm background. The current flashlight's icon goes in the
	/// top slot, and its charms go below.
	/// </summary>
	private void applyCharmDetails(){
		int xOrigin = 22;
		int yOrigin = 182;
		int pixelSeperationY = 4;
		int charmSetCount = 5;
		int slotHeight = 22;
		Color backCol = Color.white;
		int xCursor = xOrigin;
		int yCursor = yOrigin;

		List<string> charms = null;

		// Charms come from the state of the currently equipped flashlight. Without a game state,
		// three sample charms are used.
		if (m_gameController.gameState != null) {
			FlashlightState flashlightState = m_dataController.playerData.GetFlashlightState (m_gameController.gameState.currentFlashlight);
			charms = flashlightState.charms;
		} else {
			charms = new List<string>();
			charms.Add ("beautyCharm");
			charms.Add ("rallyCharm");
			charms.Add ("gustoCharm");
		}

		// Rows step down by 22 + 4 pixels, giving y values 182, 156, 130, 104 and 78. Both
		// backgrounds are read using the charm slot's dimensions.
		for (int i = 0; i < charmSetCount; ++i) {
			for (int x = 0; x < m_charmSlot.width; ++x) {
				for (int y = 0; y < m_charmSlot.height; ++y) {
					if (i == 0) {
						backCol = m_flashlightSlot.GetPixel (x, y);
					} else {
						backCol = m_charmSlot.GetPixel (x, y);
					}
					if (backCol.a <= 0) {
						continue;
					}
					xCursor = xOrigin + x;
					yCursor = yOrigin + y - (slotHeight + pixelSeperationY) * i;
					m_shareTexture.SetPixel (xCursor, yCursor, backCol);
				}
			}
		}

		// Starting at -1 draws the flashlight first into row 0, then charm i into row i + 1. With
		// three charms, the fifth slot stays empty.
		for (int i = -1; i < charms.Count; ++i) {
			Sprite charmSprite = null;
			if (i == -1) {
				// The flashlight icon is looked up as its sprite path followed by -icon. Without a
				// game state, a sample flashlight is used.
				string flash = m_gameController.gameState == null ? "VirusflyLantern" : m_gameController.gameState.currentFlashlight;
				GameDataEditor.GDEFlashlightData flashlightData = new GameDataEditor.GDEFlashlightData (flash);

				charmSprite = ResourceManager.GetIcon (string.Format("{0}-icon", flashlightData.spritePath));
			} else {
				GameDataEditor.GDECharmData charmData = new GameDataEditor.GDECharmData (charms [i]);
				charmSprite = ResourceManager.GetIcon (charmData.icon);
			}
			for (int x = 0; x < charmSprite.texture.width; ++x) {
				for (int y = 0; y < charmSprite.texture.height; ++y) {
					backCol = charmSprite.texture.GetPixel (x, y);
					if (backCol.a <= 0) {
						continue;
					}
					// Icons are drawn one pixel left of the slot's origin.
					xCursor = xOrigin + x - 1;
					yCursor = yOrigin + y - (slotHeight + pixelSeperationY) * (i + 1);
					m_shareTexture.SetPixel (xCursor, yCursor, backCol);
				}
			}
		}
	}
}
