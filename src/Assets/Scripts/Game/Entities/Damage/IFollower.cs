/*
 * Contract for a follower: id, reference, position, and an objective check and notice.
 */
using UnityEngine;

public interface IFollower
{
	string id { get; }
	Object reference { get; }
	Vector2 pos { get; set; }
	bool hasFollowObjectiveBeenReached();
	void followObjectiveReached();
}
