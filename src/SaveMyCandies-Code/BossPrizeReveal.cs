/*
 * Sets the prize icon and offset, hides the prize while the flash plays its reveal animation, then
 * swaps the flash for the prize.
 */
using UnityEngine;

public class BossPrizeReveal : Entity
{
	public SpriteRenderer m_prize;
	public SpriteAnimation m_flash;

	public void reveal(string p_prize, Vector2 p_offset)
	{
		m_prize.sprite = ResourceManager.GetIcon(p_prize);
		m_prize.transform.localPosition = p_offset;
		m_prize.gameObject.SetActive(false);

		AudioController.Play("Key_Spawn");
		m_flash.gameObject.SetActive(true);
		m_flash.Play("reveal", () =>
		{
			m_flash.gameObject.SetActive(false);
			m_prize.gameObject.SetActive(true);
		});
	}
}
