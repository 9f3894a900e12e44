using UnityEngine;

// Something that trails behind the player (e.g. a key), in the player's line of followers.
public interface IFollower
{
	string id { get; }
	Object reference { get; }
	Vector2 pos { get; set; }
	bool hasFollowObjectiveBeenReached();
	void followObjectiveReached();
}
