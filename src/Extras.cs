/*
 * Shared direction and side enums; both list None first, so their default value is None.
 */
using UnityEngine;

public class Extras
{
	public enum direction
	{
		None,
		Previous,
		Next
	}
	public enum side
	{
		None,
		Left,
		Right,
		Both
	}

}
