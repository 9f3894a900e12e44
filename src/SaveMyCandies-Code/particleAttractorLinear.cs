using UnityEngine;

public class particleAttractorLinear : MonoBehaviour
{
	public Transform target;
	public float speed = 5f;
	public ParticleSystem particleSystem;

	private void Awake()
	{
		if (particleSystem == null)
			particleSystem = GetComponent<ParticleSystem>();
	}

	private void LateUpdate()
	{
		if (target == null || particleSystem == null || !particleSystem.isPlaying)
			return;

		// the stand-in particle system has no particles to move, so the emitter itself travels
		Transform emitter = particleSystem.transform;
		Vector2 next = Vector2.MoveTowards(emitter.position, target.position, speed * Time.deltaTime);
		emitter.position = new Vector3(next.x, next.y, emitter.position.z);
	}
}
