/*
 * Moves a bat enemy that does nothing until its spawn animation ends. It then either hovers in
 * eased hops around an anchor point, or, when useBatCycloneBehaviour is set, steers through points
 * from Interpolate.NewBezier between its position, controlPoints and targetPoint, and fades out on
 * arrival. The hover anchor is taken from the bat's position on the first hovering update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DigitalRuby.Tween;


public class NecroBat : EnemyEntity {

	public const float SIZE = 1.5f;
	public const float RADIUS = 0.5f;

    public SpriteAnimation m_necroMark;
	[HideInInspector]
	public bool isSpawning;
	[HideInInspector]
	public bool isUpdatingBehaviour;
	[HideInInspector]
	public bool useNormalBehaviour;
    [HideInInspector]
    public bool useBatCycloneBehaviour;

	[HideInInspector]
	public Vector2 targetPoint;
	[HideInInspector]
	public Vector2[] controlPoints;

	[HideInInspector]
	public float speed;
	[HideInInspector]
	public float floatSpeed;

	private Vector2 basestartpoint;

	private Vector2 destination;
	private Vector2 start;
	private float progress;

	private Vector2 currentTarget;
	private IEnumerator<Vector3> movement;

	public override void initialize() {
		base.initialize();
		isSpawning = true;
		useNormalBehaviour = false;
		useBatCycloneBehaviour = false;
		movement = null;
		speed = 3f;
		floatSpeed = 1f;
		// An x of 100 marks the anchor as unset, because the first hovering update treats any x
		// above 50 as unset and replaces the anchor with the current position.
		basestartpoint.x = 100f;

        m_animator.Play("spawn", OnSpawned);
        if (m_necroMark)
            m_necroMark.Play("spawn", OnNecroMarkSpawned);
	}

	private void OnSpawned() {
		isSpawning = false;
        m_animator.Play("idle");
	}

    private void OnNecroMarkSpawned() {
        m_necroMark.Play("idle");
    }

	public override void update(float p_deltaTime) {
		if (isSpawning || !active)
			return;
		base.update (p_deltaTime);

		// If neither mode is set, the final else turns hovering on, so hovering is the default one
		// update after spawning.
		if (useBatCycloneBehaviour)
			updateBatCycloneBehaviour (p_deltaTime);
		else if (useNormalBehaviour) {
			
			if (basestartpoint.x > 50f) {
				start = position;
				basestartpoint = position;
				progress = 0f;
				PickNewRandomDestination();
			}

			bool arrived = false;
			var dist = Vector3.Distance(start, destination);
			// Progress advances by the distance covered divided by the leg length, so each leg
			// takes dist / floatSpeed seconds. A first 0.5-unit leg at floatSpeed 1 lasts 0.5 s.
			progress += (p_deltaTime * floatSpeed) / dist;
			if (progress >= 1f) {
				progress = 1f;
				arrived = true;
			}

			float newProgress = Ease(progress);
			position = Vector2.Lerp(start, destination, newProgress);
			
			if (arrived) {
				start = destination;
				PickNewRandomDestination();
				progress = 0f;
			}
		} else
			useNormalBehaviour = true;
	}

	/// <summary>
	/// Gives a symmetric S-curve from 0 to 1. Ease(0.5) is 0.5, and Ease(0.25) is 0.015625 /
	/// (0.015625 + 0.421875), about 0.036, so each hop starts and ends slowly.
	/// </summary>
	private float Ease(float x) {
	   float a = 3f;
	   return Mathf.Pow(x,a) / (Mathf.Pow(x,a) + Mathf.Pow(1 - x,a));
	}

	private void PickNewRandomDestination(){
		// Random.Range with ints excludes the upper bound, so the angle argument is a whole number
		// from 0 to 359.
		destination = TomUtils.GetCirclePointXY(basestartpoint, RADIUS, UnityEngine.Random.Range(0, 360));
	}

    public void updateBatCycloneBehaviour(float p_deltaTime) {
        if (movement != null) {
            if (Vector2.Distance(currentTarget, position) < 0.1f && movement.MoveNext())
                currentTarget = movement.Current;

            Vector2 dir = (currentTarget - position).normalized;
            position += dir * speed * p_deltaTime;

            if (Vector2.Distance(position, targetPoint) < 0.1f)
                fadeOut(0.5f, true);
        }
        else {
            Vector3[] points = new Vector3[controlPoints.Length + 2];

            points[0] = position;
            points[points.Length-1] = targetPoint;

            for(int i=1; i<points.Length-1;i++) {
                points[i] = controlPoints[i-1];
            }

            var curve = Interpolate.Ease(Interpolate.EaseType.EaseInOutQuad);
            movement = Interpolate.NewBezier(curve, points, 10).GetEnumerator();
            // Setting currentTarget to position makes the next update's distance check pass at
            // once and take the first curve point.
            currentTarget = position;
        }
    }
}
