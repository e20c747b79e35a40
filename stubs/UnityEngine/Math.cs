// Stand-in for the Unity engine's maths: vectors, Mathf and Random, as far as the scripts use them.
namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3 ( float x, float y, float z )
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero
		{
			get { return new Vector3(); }
		}

		public static Vector3 one
		{
			get { return new Vector3( 1, 1, 1 ); }
		}

		public static Vector3 forward
		{
			get { return new Vector3( 0, 0, 1 ); }
		}

		public float magnitude
		{
			get { return (float)System.Math.Sqrt( x * x + y * y + z * z ); }
		}

		public Vector3 normalized
		{
			get { return magnitude > 1e-5f ? this * (1 / magnitude) : zero; }
		}

		public static Vector3 operator + ( Vector3 a, Vector3 b )
		{
			return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z );
		}

		public static Vector3 operator - ( Vector3 a, Vector3 b )
		{
			return a + -b;
		}

		public static Vector3 operator - ( Vector3 a )
		{
			return a * -1;
		}

		public static Vector3 operator * ( Vector3 a, float d )
		{
			return new Vector3( a.x * d, a.y * d, a.z * d );
		}

		public static Vector3 MoveTowards ( Vector3 current, Vector3 target, float maxDistanceDelta )
		{
			Vector3 d = target - current;
			return d.magnitude <= maxDistanceDelta ? target : current + d.normalized * maxDistanceDelta;
		}

		public static Vector3 Lerp ( Vector3 a, Vector3 b, float t )
		{
			return a + (b - a) * Mathf.Clamp01( t );
		}

		public override string ToString ()
		{
			return string.Format( "({0:0.00}, {1:0.00}, {2:0.00})", x, y, z );
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2 ( float x, float y )
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public static Quaternion identity
		{
			get { return new Quaternion { w = 1 }; }
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public static Color black
		{
			get { return new Color { a = 1 }; }
		}
	}

	public static class Mathf
	{
		public static float Clamp01 ( float value )
		{
			return System.Math.Clamp( value, 0f, 1f );
		}

		public static float Max ( float a, float b )
		{
			return System.Math.Max( a, b );
		}

		public static float Lerp ( float a, float b, float t )
		{
			return a + (b - a) * Clamp01( t );
		}

		public static float InverseLerp ( float a, float b, float value )
		{
			return a == b ? 0 : Clamp01( (value - a) / (b - a) );
		}

		public static float MoveTowards ( float current, float target, float maxDelta )
		{
			return System.Math.Abs( target - current ) <= maxDelta ? target : current + System.Math.Sign( target - current ) * maxDelta;
		}

		public static float SmoothStep ( float from, float to, float t )
		{
			t = Clamp01( t );
			return Lerp( from, to, t * t * (3 - 2 * t) );
		}

		// A critically damped spring towards target that settles in about smoothTime.
		public static float SmoothDamp ( float current, float target, ref float currentVelocity, float smoothTime )
		{
			float omega = 2 / smoothTime;
			float x = omega * Time.deltaTime;
			float decay = 1 / (1 + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target;
			float temp = (currentVelocity + omega * change) * Time.deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * decay;
			// Unlike Unity's SmoothDamp, this one has no speed limit and does not stop the result
			// from passing the target.
			return target + (change + temp) * decay;
		}
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 0, so every run draws the same numbers, unlike Unity, which seeds its
		/// generator differently at each launch.
		/// </summary>
		static System.Random s_random = new System.Random( 0 );

		// max is left out.
		public static int Range ( int min, int max )
		{
			return s_random.Next( min, max );
		}

		public static float Range ( float min, float max )
		{
			return min + (float)s_random.NextDouble() * (max - min);
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do
				{
					v = new Vector3( Range( -1f, 1f ), Range( -1f, 1f ), Range( -1f, 1f ) );
				}
				while (v.magnitude > 1);
				return v;
			}
		}
	}
}
