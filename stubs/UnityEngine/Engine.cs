// Stand-in for the Unity engine's player loop: frames of a fixed 1/30 s, coroutines, plain box
// physics and triggers, input and time. The start calls Frame and Unload; the scripts never do.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public int frame;
		}

		static List<Routine> s_routines = new List<Routine>();
		static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

		// Finds the method whatever its access, as Unity does for its messages.
		internal static object Send ( Component c, string method, params object[] args )
		{
			MethodInfo m = c.GetType().GetMethod( method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
			return m == null ? null : m.Invoke( c, BindingFlags.DoNotWrapExceptions, null, args, null );
		}

		static void SendAll ( GameObject go, string method, object arg )
		{
			foreach (MonoBehaviour b in go.m_components.OfType<MonoBehaviour>().ToList())
			{
				Send( b, method, arg );
			}
		}

		// Runs to the first yield at once.
		internal static void StartCoroutine ( MonoBehaviour owner, IEnumerator body )
		{
			Routine r = new Routine { owner = owner, body = body };
			if (Step( r ))
			{
				s_routines.Add( r );
			}
		}

		static bool Step ( Routine r )
		{
			if (!r.body.MoveNext())
			{
				return false;
			}
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			r.frame = Time.frameCount + System.Math.Max( 1, (int)System.Math.Ceiling( (wait == null ? 0 : wait.m_seconds) / Time.deltaTime - 0.001 ) );
			return true;
		}

		public static void Frame ()
		{
			Time.frameCount++;
			Input.NextFrame();
			MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
			foreach (MonoBehaviour b in behaviours.Where( b => !b.m_started ))
			{
				b.m_started = true;
				IEnumerator start = Send( b, "Start" ) as IEnumerator;
				if (start != null)
				{
					b.StartCoroutine( start );
				}
			}
			Physics();
			foreach (MonoBehaviour b in behaviours.Where( b => b && b.gameObject.activeInHierarchy ))
			{
				Send( b, "Update" );
			}
			foreach (Routine r in s_routines.ToList())
			{
				if (!r.owner || !r.owner.gameObject.activeInHierarchy || r.frame <= Time.frameCount && !Step( r ))
				{
					s_routines.Remove( r );
				}
			}
		}

		// Bodies move by their velocity; a body that runs into a solid collider stops where it was.
		static void Physics ()
		{
			Dictionary<Rigidbody, Vector3> before = new Dictionary<Rigidbody, Vector3>();
			foreach (Rigidbody b in Object.FindObjectsOfType<Rigidbody>())
			{
				before[b] = b.transform.position;
				// Velocity changes only by added force, so there is no gravity here, unlike Unity,
				// where a Rigidbody falls under gravity by default.
				b.velocity = b.velocity + b.m_force * Time.deltaTime;
				b.m_force = Vector3.zero;
				Vector3 p = before[b] + b.velocity * Time.deltaTime;
				if ((b.constraints & RigidbodyConstraints.FreezePositionZ) != 0)
				{
					p.z = before[b].z;
				}
				b.transform.position = p;
			}
			Collider[] colliders = Object.FindObjectsOfType<Collider>();
			for (int i = 0; i < colliders.Length; i++)
			{
				for (int j = i + 1; j < colliders.Length; j++)
				{
					Collider a = colliders[i], c = colliders[j];
					Rigidbody ra = a.attachedRigidbody, rc = c.attachedRigidbody;
					if (ra == rc || !a.Overlaps( c ))
					{
						// Parting only forgets the pair; no OnTriggerExit is sent, unlike Unity.
						s_touching.Remove( (a, c) );
					}
					else if (a.isTrigger || c.isTrigger)
					{
						if (s_touching.Add( (a, c) ))
						{
							SendAll( a.gameObject, "OnTriggerEnter", c );
							SendAll( c.gameObject, "OnTriggerEnter", a );
						}
					}
					else
					{
						Collision hit = new Collision { relativeVelocity = (ra ? ra.velocity : Vector3.zero) - (rc ? rc.velocity : Vector3.zero) };
						foreach (Rigidbody b in new[] { ra, rc }.Where( b => b ))
						{
							b.transform.position = before[b];
							b.velocity = Vector3.zero;
						}
						SendAll( a.gameObject, "OnCollisionEnter", hit );
						SendAll( c.gameObject, "OnCollisionEnter", hit );
					}
				}
			}
		}

		// As loading a new scene: every object is destroyed and time starts again.
		public static void Unload ()
		{
			foreach (GameObject go in GameObject.s_all.ToList())
			{
				Object.Destroy( go );
			}
			s_routines.Clear();
			s_touching.Clear();
			Time.frameCount = 0;
			Input.SetKeys();
			Input.NextFrame();
		}
	}

	public static class Time
	{
		public static int frameCount { get; internal set; }

		public static float deltaTime
		{
			// Always 1/30 s here, unlike Unity, where it is the measured length of the last frame.
			get { return 1f / 30; }
		}

		public static float time
		{
			get { return frameCount * deltaTime; }
		}
	}

	// The keys set from outside are held from the next frame on.
	public static class Input
	{
		static HashSet<KeyCode> s_next = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_down = new HashSet<KeyCode>();

		public static void SetKeys ( params KeyCode[] keys )
		{
			s_next = new HashSet<KeyCode>( keys );
		}

		internal static void NextFrame ()
		{
			s_down = new HashSet<KeyCode>( s_next.Except( s_held ) );
			s_held = s_next;
		}

		public static bool anyKey
		{
			get { return s_held.Count > 0; }
		}

		public static bool anyKeyDown
		{
			get { return s_down.Count > 0; }
		}

		public static bool GetKey ( KeyCode key )
		{
			return s_held.Contains( key );
		}

		public static bool GetKeyDown ( KeyCode key )
		{
			return s_down.Contains( key );
		}

		public static float GetAxisRaw ( string axisName )
		{
			// Any axis name other than "Horizontal" reads as the vertical axis, whereas Unity
			// throws for a name not set up in its input settings.
			bool h = axisName == "Horizontal";
			return Axis( h ? KeyCode.RightArrow : KeyCode.UpArrow, h ? KeyCode.D : KeyCode.W ) - Axis( h ? KeyCode.LeftArrow : KeyCode.DownArrow, h ? KeyCode.A : KeyCode.S );
		}

		static float Axis ( KeyCode arrow, KeyCode letter )
		{
			return GetKey( arrow ) || GetKey( letter ) ? 1 : 0;
		}
	}

	public enum KeyCode
	{
		None = 0, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; }
	}

	public struct LayerMask
	{
		// The game's own layers come from its project settings.
		public static Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 } };

		public static int NameToLayer ( string layerName )
		{
			return layers.TryGetValue( layerName, out int layer ) ? layer : -1;
		}
	}

	public class WaitForSeconds
	{
		internal float m_seconds;

		public WaitForSeconds ( float seconds )
		{
			m_seconds = seconds;
		}
	}

	[System.AttributeUsage( System.AttributeTargets.Field )]
	public class SerializeField : System.Attribute
	{
	}
}
