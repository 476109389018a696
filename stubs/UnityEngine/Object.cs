// Stand-in for Unity 4's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour): names, tags, active state, components, deferred Destroy and Instantiate with
// the cloned hierarchy's references remapped. The frame loop that calls the scripts is in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model on top of Host's lists, where null and destroyed objects
	/// compare equal to null and component names live on their GameObject.
	/// </summary>
	public class Object
	{
		string nameField = string.Empty;
		internal bool destroyed;

		public string name
		{
			get { return Owner() is null ? nameField : Owner().nameField; }
			set
			{
				if (Owner() is null)
				{
					nameField = value;
				}
				else
				{
					Owner().nameField = value;
				}
			}
		}

		/// <summary>
		/// A component's name is its GameObject's.
		/// </summary>
		GameObject Owner()
		{
			return this is Component ? ((Component)this).gameObjectField : null;
		}

		/// <summary>
		/// False for null and for destroyed objects, as in Unity.
		/// </summary>
		public static implicit operator bool(Object o)
		{
			return !(o is null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed;
			bool bNull = b is null || b.destroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		/// <summary>
		/// Takes effect at the end of the frame; null does nothing.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj)
			{
				Host.destroys.Add(obj);
			}
		}

		public static Object Instantiate(Object original)
		{
			return Host.Instantiate(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Host.Instantiate(original);
			Transform t = clone is GameObject ? ((GameObject)clone).transform : ((Component)clone).transform;
			// The clone's Awake has already run at the original's place here, while Unity places
			// the clone before its Awake.
			t.position = position;
			t.rotation = rotation;
			return clone;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeField = true;
		internal bool inScene;
		string tagField = "Untagged";

		/// <summary>
		/// Joins the current scene, unless the host is making assets.
		/// </summary>
		public GameObject(string name)
		{
			this.name = name;
			inScene = !Host.MakingAssets;
			Attach(new Transform());
			if (inScene)
			{
				Host.objects.Add(this);
			}
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public string tag
		{
			get { return tagField; }
			// Any string is kept here; Unity throws for a tag not defined in the project.
			set { tagField = value; }
		}

		public bool activeSelf { get { return activeField; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; !(t is null); t = t.parentField)
				{
					if (!t.gameObject.activeField)
					{
						return false;
					}
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeField == value)
			{
				return;
			}
			activeField = value;
			// Unlike Unity, no OnDisable or OnEnable is called here; switching on only wakes and
			// queues Start through Host.Wake.
			if (value)
			{
				Host.Wake(this);
			}
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed)
				{
					return (T)c;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			Attach(c);
			Host.Added(c);
			return c;
		}

		internal void Attach(Component c)
		{
			c.gameObjectField = this;
			components.Add(c);
		}

		/// <summary>
		/// Active scene objects only.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// An undefined tag gives an empty array here, where Unity throws.
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Host.objects)
			{
				if (go.tagField == tag && !go.destroyed && go.activeInHierarchy)
				{
					found.Add(go);
				}
			}
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject gameObjectField;

		public GameObject gameObject { get { return gameObjectField; } }
		public Transform transform { get { return gameObjectField.transform; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public T GetComponent<T>() where T : Component
		{
			return gameObjectField.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;

		public bool enabled
		{
			get { return enabledField; }
			set
			{
				bool was = enabledField;
				enabledField = value;
				// No OnEnable or OnDisable is sent here, unlike Unity.
				if (value && !was && this is MonoBehaviour)
				{
					Host.Queue((MonoBehaviour)this);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal bool queued;

		/// <summary>
		/// Runs the routine to its first yield now, then one step a frame after Update.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Host.StartCoroutine(this, routine);
		}
	}

	public sealed class Coroutine
	{
		internal Coroutine()
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}
}
