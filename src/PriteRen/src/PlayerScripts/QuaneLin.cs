using System;

// Marks a field of the player that its prefab binds (a child of the player or a prefab it spawns).
[AttributeUsage(AttributeTargets.Field)]
public class QuaneLinAttribute : Attribute
{
}
