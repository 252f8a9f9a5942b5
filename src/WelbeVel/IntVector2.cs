using UnityEngine;
using System;

namespace WelbeVel
{
/// <summary>
/// Represents a 2D vector using ints.
/// </summary>
[Serializable]
public struct IntVector2
{
	public int x, y;
	
	public IntVector2(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
	
	/// <summary>
	/// Returns the magnitude of this vector.
	/// </summary>
	public float Magnitude
	{
		get
		{
			// Squares are computed in int and can overflow for components above about 46340.
			return Mathf.Sqrt(x * x + y * y);
		}
	}

	/// <summary>
	/// Returns the square magnitude of this vector.
	/// </summary>
	public float SqrDistance
	{
		get
		{
			return x * x + y * y;
		}
	}

	/// <summary>
	/// Distance between 2 vectors.
	/// </summary>
	public static float Distance(IntVector2 a, IntVector2 b)
	{
		return Mathf.Sqrt(SqrMagnitude(a, b));
	}

	/// <summary>
	/// Square magnitude between 2 vectors.
	/// </summary>
	public static float SqrMagnitude(IntVector2 a, IntVector2 b)
	{
		// The result is an int converted to float, so large differences lose precision or
		// overflow.
		return (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y);
	}
	
	/// <summary>
	/// Operator overloading.
	/// </summary>
	public static Vector2 operator *(float a, IntVector2 b)
	{
		return new Vector2(a * b.x, a * b.y);
	}

	/// <summary>
	/// Operator overloading.
	/// </summary>
	public static Vector2 operator *(IntVector2 a, float b)
	{
		return new Vector2(a.x * b, a.y * b);
	}

	/// <summary>
	/// Operator overloading.
	/// </summary>
	public static IntVector2 operator +(IntVector2 a, IntVector2 b)
	{
		return new IntVector2(a.x + b.x, a.y + b.y);
	}

	/// <summary>
	/// Operator overloading.
	/// </summary>
	public static IntVector2 operator -(IntVector2 a)
	{
		return new IntVector2(-a.x, -a.y);
	}

	/// <summary>
	/// Operator overloading.
	/// </summary>
	public static IntVector2 operator -(IntVector2 a, IntVector2 b)
	{
		return new IntVector2(a.x - b.x, a.y - b.y);
	}

	/// <summary>
	/// Operator overloading.
	/// </summary>
	public static bool operator ==(IntVector2 a, IntVector2 b)
	{
		return a.x == b.x && a.y == b.y;
	}

	/// <summary>
	/// Operator overloading.
	/// </summary>
	public static bool operator !=(IntVector2 a, IntVector2 b)
	{
		return a.x != b.x || a.y != b.y;
	}
	
	public override bool Equals (object obj)
	{
		// Equals uses the default value equality of ValueType, consistent with operator ==.
		return base.Equals (obj);
	}
	
	public override int GetHashCode ()
	{
		return base.GetHashCode ();
	}
}
}
