/*
 * Treats two Vector3 values as equal when x, y and z each pass the float NearlyEqual check.
 */
using UnityEngine;

namespace GameDataEditor
{
public static class VectorExtensions
{
	public static bool NearlyEqual(this Vector3 variable, Vector3 other)
	{
		return variable.x.NearlyEqual(other.x) 
			&& variable.y.NearlyEqual(other.y) 
			&& variable.z.NearlyEqual(other.z);
	}
}
}
