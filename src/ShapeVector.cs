/*
 * Serializable class with no members; it serializes as an empty JSON object.
 */
using System;

namespace LOBSTER
{
	[Serializable]
	public class ShapeVector
	{
	}
}
