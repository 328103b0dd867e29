/*
 * Lets a Nullable reference be used as a bool: true unless null.
 */
using System;

using UnityEngine;

public class Nullable
{
	public static implicit operator bool(Nullable o)
	{
		return (o == null) ? false : true;
	}
}
