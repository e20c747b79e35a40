// Stand-in for the Unity engine: objects, components and the hierarchy, as far as the scripts and
// the start use them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;

		public string name { get; set; }

		public static implicit operator bool ( Object o )
		{
			return !ReferenceEquals( o, null ) && !o.m_destroyed;
		}

		public static bool operator == ( Object a, Object b )
		{
			return ReferenceEquals( a, b ) || !a && !b;
		}

		public static bool operator != ( Object a, Object b )
		{
			return !(a == b);
		}

		// Copies the hierarchy; fields that refer to objects inside the original point at their copies.
		public static GameObject Instantiate ( GameObject original, Vector3 position, Quaternion rotation )
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = original.Copy( copies );
			foreach (Component c in copies.Values.OfType<Component>())
			{
				for (System.Type t = c.GetType(); t != typeof( Object ); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ))
					{
						f.SetValue( c, Remap( f.GetValue( c ), copies ) );
					}
				}
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.Wake();
			return copy;
		}

		static object Remap ( object value, Dictionary<Object, Object> copies )
		{
			System.Array array = value as System.Array;
			if (value is Object o && copies.TryGetValue( o, out Object copy ))
			{
				return copy;
			}
			if (array == null)
			{
				return value;
			}
			array = (System.Array)array.Clone();
			for (int i = 0; i < array.Length; i++)
			{
				array.SetValue( Remap( array.GetValue( i ), copies ), i );
			}
			return array;
		}

		/// <summary>
		/// Takes effect at once, children first, with OnDestroy sent on the spot; Unity defers
		/// destruction to the end of the current frame.
		/// </summary>
		public static void Destroy ( Object o )
		{
			GameObject go = o as GameObject;
			if (go)
			{
				foreach (Transform child in go.transform.m_children.ToList())
				{
					Destroy( child.gameObject );
				}
				foreach (Component c in go.m_components)
				{
					Engine.Send( c, "OnDestroy" );
					c.m_destroyed = true;
				}
				go.transform.parent = null;
				GameObject.s_all.Remove( go );
			}
			o.m_destroyed = true;
		}

		public static T[] FindObjectsOfType<T> () where T : Object
		{
			return GameObject.s_all.Where( g => g.activeInHierarchy ).SelectMany( g => g.m_components.OfType<T>() ).ToArray();
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> s_all = new List<GameObject>();
		internal List<Component> m_components = new List<Component>();
		bool m_active = true;

		public GameObject ( string name )
		{
			this.name = name;
			transform = Attach( new Transform() );
			s_all.Add( this );
		}

		public Transform transform { get; private set; }

		public int layer { get; set; }

		public bool activeSelf
		{
			get { return m_active; }
		}

		public bool activeInHierarchy
		{
			get { return m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive ( bool value )
		{
			// Only the flag changes here. No OnEnable or OnDisable is sent, and no Awake runs when
			// a never-woken object first becomes active, unlike Unity.
			m_active = value;
		}

		// Awake runs at once when the object is active in the hierarchy.
		public T AddComponent<T> () where T : Component, new()
		{
			T c = Attach( new T() );
			if (activeInHierarchy)
			{
				Engine.Send( c, "Awake" );
			}
			return c;
		}

		public T GetComponent<T> ()
		{
			return m_components.OfType<T>().FirstOrDefault();
		}

		T Attach<T> ( T c ) where T : Component
		{
			c.m_gameObject = this;
			m_components.Add( c );
			return c;
		}

		internal GameObject Copy ( Dictionary<Object, Object> copies )
		{
			GameObject copy = new GameObject( name ) { layer = layer, m_active = m_active };
			copies[this] = copy;
			copies[transform] = copy.transform;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localScale = transform.localScale;
			copy.transform.rotation = transform.rotation;
			foreach (Component c in m_components.Where( k => k != transform ))
			{
				copies[c] = copy.Attach( c.Clone() );
			}
			foreach (Transform child in transform.m_children)
			{
				child.gameObject.Copy( copies ).transform.parent = copy.transform;
			}
			return copy;
		}

		internal void Wake ()
		{
			foreach (Component c in m_components)
			{
				Engine.Send( c, "Awake" );
			}
			foreach (Transform child in transform.m_children.Where( t => t.gameObject.activeSelf ))
			{
				child.gameObject.Wake();
			}
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject.transform; }
		}

		public T GetComponent<T> ()
		{
			return m_gameObject.GetComponent<T>();
		}

		internal Component Clone ()
		{
			return (Component)MemberwiseClone();
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool m_started;

		public void StartCoroutine ( IEnumerator routine )
		{
			Engine.StartCoroutine( this, routine );
		}
	}

	// Children move with their parent; there is no rotation or scale in the positions.
	public class Transform : Component
	{
		Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 forward = Vector3.forward;

		public Vector3 position
		{
			get { return m_parent ? m_parent.position + localPosition : localPosition; }
			set { localPosition = m_parent ? value - m_parent.position : value; }
		}

		public Transform parent
		{
			get { return m_parent; }
			// Setting parent keeps localPosition, so the world position shifts with the new
			// parent; Unity's parent setter keeps the world position instead.
			set
			{
				if (m_parent)
				{
					m_parent.m_children.Remove( this );
				}
				m_parent = value;
				if (value)
				{
					value.m_children.Add( this );
				}
			}
		}

		// Keeps only the direction looked at.
		public void LookAt ( Vector3 worldPosition, Vector3 worldUp )
		{
			forward = (worldPosition - position).normalized;
		}
	}
}
