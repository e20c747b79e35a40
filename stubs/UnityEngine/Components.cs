// Stand-in for the Unity engine's components and assets: physics bodies and box colliders, camera,
// renderer, text, animation, particles, and audio that notes what it plays in a log.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		internal Vector3 m_force;

		public Vector3 velocity;
		public RigidbodyConstraints constraints;

		// Mass 1: the force is added to the velocity over the next frame.
		public void AddForce ( Vector3 force )
		{
			m_force = m_force + force;
		}
	}

	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112
	}

	// A box of size around its transform's position.
	public class Collider : Component
	{
		public Vector3 size = Vector3.one;
		public bool isTrigger;

		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body)
					{
						return body;
					}
				}
				return null;
			}
		}

		internal bool Overlaps ( Collider other )
		{
			Vector3 d = transform.position - other.transform.position;
			Vector3 s = (size + other.size) * 0.5f;
			return System.Math.Abs( d.x ) < s.x && System.Math.Abs( d.y ) < s.y && System.Math.Abs( d.z ) < s.z;
		}
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
	}

	public class Camera : Component
	{
		public float orthographicSize = 5;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor;
	}

	public enum CameraClearFlags
	{
		Skybox = 1, SolidColor = 2, Nothing = 4
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class Material : Object
	{
		Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

		public void SetTextureOffset ( string name, Vector2 value )
		{
			m_offsets[name] = value;
		}

		public Vector2 GetTextureOffset ( string name )
		{
			return m_offsets.GetValueOrDefault( name );
		}
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play ()
		{
			isPlaying = true;
		}

		public void Stop ()
		{
			isPlaying = false;
		}
	}

	public class AnimationClip : Object
	{
	}

	// Holds the time it is given; it does not advance it.
	public class Animation : Component
	{
		internal float m_normalizedTime;

		public AnimationClip clip;

		public bool isPlaying { get; private set; }

		public AnimationState this[string name]
		{
			get { return new AnimationState { m_animation = this }; }
		}

		public void Play ()
		{
			isPlaying = true;
		}

		public void Stop ()
		{
			isPlaying = false;
		}

		public void Sample ()
		{
		}
	}

	public class AnimationState
	{
		internal Animation m_animation;

		public float normalizedTime
		{
			get { return m_animation.m_normalizedTime; }
			set { m_animation.m_normalizedTime = value; }
		}
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Component
	{
		// What was played, with its volume, for the start to read and clear.
		public static List<(string clip, float volume)> played = new List<(string clip, float volume)>();

		float m_volume = 1;

		public AudioClip clip;
		public float pitch = 1;

		public bool isPlaying { get; private set; }

		public float volume
		{
			get { return m_volume; }
			set { m_volume = Mathf.Clamp01( value ); }
		}

		public void Play ()
		{
			isPlaying = true;
			played.Add( (clip.name, volume) );
		}

		public static void PlayClipAtPoint ( AudioClip clip, Vector3 position, float volume = 1 )
		{
			played.Add( (clip.name, volume) );
		}
	}
}
