/*
 * Tab indicator that flashes between two colors while a notification is set, switching every 30
 * frames by frame count, and returns to the idle color when the notification is cleared.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PageTab : MonoBehaviour
{

	public Image image;
	public Color idleColor;
	public Color flashColor1;
	public Color flashColor2;

	private bool notify;

	public Vector2 position
	{
		get
		{
			return transform.position;
		}
	}

	public void Start()
	{
		image.color = idleColor;
	}

	public void SetNotification(bool _notify)
	{
		notify = _notify;
		if(!notify)
		{
			image.color = idleColor;
		}
	}

	private void Update()
	{
		if(notify)
		{
			if(Time.frameCount%60 > 30)
			{
				image.color = flashColor1;
			}
			else
			{
				image.color = flashColor2;
			}
		}
	}
}
