using System;

// marks a player field that its prefab binds
[AttributeUsage(AttributeTargets.Field)]
public class QuaneLinAttribute : Attribute
{
}
