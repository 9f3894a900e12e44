/*
 * Flies the object to a first point with an overshooting ease, then on to a second point with an
 * anticipating ease. It then calls the supplied action and destroys its own game object.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class CurrencyParticle : ViewComponent {
	public void move (Vector2 p_p0, float p_p0Duration, Vector2 p_p1, float p_p1Duration, Action p_completeAction)
	{
		transform.DOMove (p_p0, p_p0Duration).SetEase (Ease.OutBack).OnComplete (
			() => {
				transform.DOMove (p_p1, p_p1Duration).SetEase (Ease.InBack).OnComplete (
					() => {
						p_completeAction ();
						Destroy (gameObject);
					}		
				);
			}		
		);
	}
}
