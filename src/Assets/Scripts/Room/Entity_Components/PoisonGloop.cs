/*
 * Poison patch: a TileEffect that adds no members of its own.
 */
using UnityEngine;

public class PoisonGloop : TileEffect
{
}
