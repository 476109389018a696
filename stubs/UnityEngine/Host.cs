// Host-side members of the engine stand-in (not Unity's): the scene registry and the assets,
// frame stepping (Awake, Start, FixedUpdate, Update, coroutines, camera callbacks, OnGUI, then
// destroys and the scene load), what the host sets in place of the device and the physics
// (input, screen, platform, data path, wheel rpm and ground, collisions), and the event lines the
// player prints.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Prime31;

namespace UnityEngine
{
	public static class Host
	{
		public static bool MakingAssets;
		public static bool Quitted;
		internal static int Frame;

		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Camera> cameras = new List<Camera>();
		internal static readonly List<Object> destroys = new List<Object>();
		internal static string pendingLevel;
		static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<KeyValuePair<int, Action>> later = new List<KeyValuePair<int, Action>>();
		static readonly List<string> events = new List<string>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
		static readonly string[] renderMessages = { "OnPreCull", "OnPreRender", "OnPostRender" };

		public static IReadOnlyList<GameObject> Objects { get { return objects; } }

		public static void Register(string scene, Action builder)
		{
			scenes[scene] = builder;
		}

		/// <summary>
		/// A GameObject asset must have been made while MakingAssets was set, so it is never in
		/// a scene.
		/// </summary>
		public static void Asset(string path, Object asset)
		{
			if (!Resources.assets.ContainsKey(path))
			{
				Resources.paths.Add(path);
			}
			Resources.assets[path] = asset;
		}

		/// <summary>
		/// A fresh start of the app: no scene, default input and screen, the plug-ins signed out.
		/// The assets stay.
		/// </summary>
		public static void Reset(string dataPath, int seed)
		{
			Clear();
			pendingLevel = null;
			Quitted = false;
			Frame = 0;
			later.Clear();
			events.Clear();
			Input.mouseDown = false;
			Input.keys.Clear();
			Input.axes.Clear();
			Input.touches.Clear();
			Input.tilt = Vector3.zero;
			Screen.widthField = 1280;
			Screen.heightField = 800;
			Application.platformField = RuntimePlatform.LinuxPlayer;
			Application.dataPathField = dataPath;
			Random.rng = new System.Random(seed);
			GL.revertBackfacing = false;
			PlayGameServices.Reset();
			WWW.hosts.Clear();
			FacebookAndroid.Reset();
			TwitterAndroid.Reset();
			AdMobAndroid.Reset();
			UIItemSlot.Reset();
		}

		/// <summary>
		/// Switches to the scene now.
		/// </summary>
		public static void Load(string scene)
		{
			pendingLevel = null;
			Switch(scene);
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / Time.deltaTime);
			for (int i = 0; i < frames && !Quitted; i++)
			{
				Step();
			}
		}

		public static void Step()
		{
			if (Quitted)
			{
				return;
			}
			Frame++;
			RunStarts();
			Phase("FixedUpdate");
			Phase("Update");
			RunLater();
			RunRoutines();
			foreach (Camera cam in cameras.ToArray())
			{
				if (cam.enabled && !cam.destroyed && cam.gameObject.activeInHierarchy)
				{
					foreach (string message in renderMessages)
					{
						foreach (Component c in cam.gameObject.components.ToArray())
						{
							if (c is MonoBehaviour && ((MonoBehaviour)c).started && ((MonoBehaviour)c).enabled)
							{
								Call((MonoBehaviour)c, message, null);
							}
						}
					}
				}
			}
			Phase("OnGUI");
			RunDestroys();
			for (int i = Input.touches.Count - 1; i >= 0; i--)
			{
				Touch t = Input.touches[i];
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				{
					Input.touches.RemoveAt(i);
				}
				else
				{
					t.phase = TouchPhase.Stationary;
					Input.touches[i] = t;
				}
			}
			if (Quitted)
			{
				Phase("OnApplicationQuit");
			}
			else if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				Switch(level);
			}
		}

		/// <summary>
		/// The lines since the last call.
		/// </summary>
		public static List<string> TakeEvents()
		{
			List<string> taken = new List<string>(events);
			events.Clear();
			return taken;
		}

		internal static void Event(string line)
		{
			events.Add(line);
		}

		/// <summary>
		/// A UILabel's text or a UISprite's sprite changed.
		/// </summary>
		internal static void Shown(string kind, Component c, string value)
		{
			if (c.gameObject != null && c.gameObject.inScene)
			{
				Event(kind + " " + c.name + " = " + value.Replace("\n", "\\n"));
			}
		}

		/// <summary>
		/// Runs on the next frame, after Update, as a native plug-in's answer reaches the scripts.
		/// </summary>
		public static void Later(Action action)
		{
			later.Add(new KeyValuePair<int, Action>(Frame, action));
		}

		/// <summary>
		/// Calls the method on every script of the object, private ones too, with the value where
		/// the method takes one argument. False when no script has it.
		/// </summary>
		public static bool SendMessage(GameObject go, string method, object value)
		{
			bool found = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour && !c.destroyed && Call((MonoBehaviour)c, method, value))
				{
					found = true;
				}
			}
			return found;
		}

		public static Component[] Components(GameObject go)
		{
			return go.components.FindAll(c => !c.destroyed).ToArray();
		}

		public static bool Has(MonoBehaviour b, string method)
		{
			return Find(b.GetType(), method) != null;
		}

		public static void Collide(GameObject target, GameObject other)
		{
			SendMessage(target, "OnCollisionEnter", new Collision(other));
		}

		public static void Mouse(float x, float y)
		{
			Input.mouseDown = true;
			Input.mouse = new Vector3(x, y, 0);
		}

		public static void Release()
		{
			Input.mouseDown = false;
		}

		public static void Key(KeyCode key, bool down)
		{
			if (down)
			{
				Input.keys.Add(key);
			}
			else
			{
				Input.keys.Remove(key);
			}
		}

		public static void Axis(string name, float value)
		{
			Input.axes[name] = value;
		}

		public static void Tilt(Vector3 acceleration)
		{
			Input.tilt = acceleration;
		}

		/// <summary>
		/// A finger goes down, or moves if it is down already.
		/// </summary>
		public static void Finger(int id, float x, float y)
		{
			for (int i = 0; i < Input.touches.Count; i++)
			{
				if (Input.touches[i].fingerId == id)
				{
					Touch moved = Input.touches[i];
					moved.position = new Vector2(x, y);
					moved.phase = TouchPhase.Moved;
					Input.touches[i] = moved;
					return;
				}
			}
			Touch t = new Touch();
			t.fingerId = id;
			t.position = new Vector2(x, y);
			t.phase = TouchPhase.Began;
			Input.touches.Add(t);
		}

		public static void Lift(int id)
		{
			for (int i = 0; i < Input.touches.Count; i++)
			{
				if (Input.touches[i].fingerId == id)
				{
					Touch t = Input.touches[i];
					t.phase = TouchPhase.Ended;
					Input.touches[i] = t;
				}
			}
		}

		/// <summary>
		/// Every WWW request to the host goes to the URL followed by the request's path.
		/// </summary>
		public static void Web(string host, string url)
		{
			WWW.hosts[host] = url;
		}

		/// <summary>
		/// A friend's packed score, which the Facebook plug-in gives back with the player's own.
		/// </summary>
		public static void Friend(string name, uint score)
		{
			FacebookAndroid.Friend(name, score);
		}

		public static void Platform(RuntimePlatform platform)
		{
			Application.platformField = platform;
		}

		public static void Wheel(WheelCollider wheel, float rpm)
		{
			wheel.rpmField = rpm;
		}

		/// <summary>
		/// The collider under the wheel and the contact point; a null collider puts it in the air.
		/// </summary>
		public static void Ground(WheelCollider wheel, Collider ground, Vector3 point)
		{
			wheel.ground.collider = ground;
			wheel.ground.point = point;
		}

		/// <summary>
		/// The forces the scripts applied since the last call, each a force and its position.
		/// </summary>
		public static Vector3[][] Forces(Rigidbody body)
		{
			Vector3[][] taken = body.forces.ToArray();
			body.forces.Clear();
			return taken;
		}

		public static bool Playing(ParticleSystem particles)
		{
			return particles.playing;
		}

		internal static void Error(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			string where = string.Empty;
			foreach (string line in (e.StackTrace ?? string.Empty).Split('\n'))
			{
				string l = line.Trim();
				if (l.StartsWith("at ") && !l.StartsWith("at System.") && !l.StartsWith("at UnityEngine."))
				{
					int file = l.IndexOf(" in ");
					where = " " + (file < 0 ? l : l.Substring(0, file) + " in " + Path.GetFileName(l.Substring(file + 4)));
					break;
				}
			}
			Event("error " + e.GetType().Name + ": " + e.Message + where);
		}

		static void Clear()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
				}
			}
			objects.Clear();
			behaviours.Clear();
			cameras.Clear();
			starts.Clear();
			routines.Clear();
			destroys.Clear();
		}

		static void Switch(string scene)
		{
			Clear();
			Action builder;
			if (!scenes.TryGetValue(scene, out builder))
			{
				Event("error Level '" + scene + "' couldn't be loaded");
				return;
			}
			Event("scene " + scene);
			try
			{
				builder();
			}
			catch (Exception e)
			{
				Error(e);
			}
		}

		/// <summary>
		/// A component joined an object: a script in an active scene object wakes and waits for
		/// its Start.
		/// </summary>
		internal static void Added(Component c)
		{
			if (!c.gameObject.inScene)
			{
				return;
			}
			if (c is Camera)
			{
				cameras.Add((Camera)c);
			}
			MonoBehaviour b = c as MonoBehaviour;
			if (!(b is null))
			{
				behaviours.Add(b);
				if (c.gameObject.activeInHierarchy)
				{
					Awake(b);
					Queue(b);
				}
			}
		}

		/// <summary>
		/// The object was switched on: its scripts and its children's wake and wait for Start.
		/// </summary>
		internal static void Wake(GameObject go)
		{
			if (go.inScene && go.activeInHierarchy)
			{
				WakeTree(go.transform);
			}
		}

		static void WakeTree(Transform t)
		{
			if (!t.gameObject.activeField)
			{
				return;
			}
			foreach (Component c in t.gameObject.components.ToArray())
			{
				if (c is MonoBehaviour)
				{
					Awake((MonoBehaviour)c);
					Queue((MonoBehaviour)c);
				}
			}
			foreach (Transform child in t.children.ToArray())
			{
				WakeTree(child);
			}
		}

		static void Awake(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake", null);
			}
		}

		internal static void Queue(MonoBehaviour b)
		{
			if (!b.started && !b.queued && !b.destroyed && b.enabled && !(b.gameObject is null) && b.gameObject.inScene && b.gameObject.activeInHierarchy)
			{
				b.queued = true;
				starts.Add(b);
			}
		}

		/// <summary>
		/// Starts of scripts made during another Start run in the same pass.
		/// </summary>
		static void RunStarts()
		{
			for (int i = 0; i < starts.Count; i++)
			{
				MonoBehaviour b = starts[i];
				b.queued = false;
				if (!b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
				{
					b.started = true;
					Call(b, "Start", null);
				}
			}
			starts.Clear();
		}

		static void Phase(string method)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
				{
					Call(b, method, null);
				}
			}
		}

		static void RunLater()
		{
			foreach (KeyValuePair<int, Action> pending in later.ToArray())
			{
				if (pending.Key < Frame)
				{
					later.Remove(pending);
					try
					{
						pending.Value();
					}
					catch (Exception e)
					{
						Error(e);
					}
				}
			}
		}

		static void RunDestroys()
		{
			if (destroys.Count == 0)
			{
				return;
			}
			foreach (Object o in destroys.ToArray())
			{
				if (o.destroyed)
				{
					continue;
				}
				if (o is GameObject)
				{
					Transform t = ((GameObject)o).transform;
					if (!(t.parentField is null))
					{
						t.parentField.children.Remove(t);
					}
					Kill(t);
				}
				else if (o is Component && !(o is Transform))
				{
					o.destroyed = true;
					((Component)o).gameObject.components.Remove((Component)o);
				}
				else
				{
					o.destroyed = true;
				}
			}
			destroys.Clear();
			objects.RemoveAll(go => go.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			cameras.RemoveAll(cam => cam.destroyed);
		}

		static void Kill(Transform t)
		{
			t.gameObject.destroyed = true;
			foreach (Component c in t.gameObject.components)
			{
				c.destroyed = true;
			}
			foreach (Transform child in t.children)
			{
				Kill(child);
			}
		}

		static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1)
					{
						found = m;
						break;
					}
				}
			}
			methods[key] = found;
			return found;
		}

		static bool Call(MonoBehaviour b, string method, object value)
		{
			MethodInfo m = Find(b.GetType(), method);
			if (m == null)
			{
				return false;
			}
			try
			{
				m.Invoke(b, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (Exception e)
			{
				Error(e);
			}
			return true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Routine r = new Routine(owner, routine);
			if (r.Advance())
			{
				routines.Add(r);
			}
			return new Coroutine();
		}

		static void RunRoutines()
		{
			foreach (Routine r in routines.ToArray())
			{
				if (r.owner.destroyed)
				{
					routines.Remove(r);
				}
				else if (r.frame < Frame && r.owner.gameObject.activeInHierarchy && !r.Advance())
				{
					routines.Remove(r);
				}
			}
		}

		sealed class Routine
		{
			internal readonly MonoBehaviour owner;
			internal readonly int frame = Frame;
			internal object wait;
			readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

			internal Routine(MonoBehaviour owner, IEnumerator routine)
			{
				this.owner = owner;
				stack.Push(routine);
			}

			/// <summary>
			/// Runs to the next yield; a nested routine runs to its end first. False once done.
			/// </summary>
			internal bool Advance()
			{
				while (stack.Count > 0)
				{
					IEnumerator top = stack.Peek();
					bool more;
					try
					{
						more = top.MoveNext();
					}
					catch (Exception e)
					{
						Error(e);
						return false;
					}
					if (!more)
					{
						stack.Pop();
					}
					else if (top.Current is IEnumerator)
					{
						stack.Push((IEnumerator)top.Current);
					}
					else
					{
						wait = top.Current;
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Clones the whole hierarchy with its components, tags and active states, and points the
		/// clones' references into the original hierarchy at their clones.
		/// </summary>
		internal static Object Instantiate(Object original)
		{
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<GameObject> made = new List<GameObject>();
			GameObject root = Copy(source, null, map, made);
			root.name = source.name + "(Clone)";
			foreach (Object clone in map.Values)
			{
				if (clone is Component && !(clone is Transform))
				{
					Remap((Component)clone, map);
				}
			}
			foreach (GameObject go in made)
			{
				foreach (Component c in go.components.ToArray())
				{
					Added(c);
				}
			}
			return map[original];
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.activeField = source.activeField;
			Transform from = source.transform;
			Transform to = copy.transform;
			to.parentField = parent;
			if (!(parent is null))
			{
				parent.children.Add(to);
			}
			to.localPositionField = from.localPositionField;
			to.localRotationField = from.localRotationField;
			to.localScaleField = from.localScaleField;
			map[source] = copy;
			map[from] = to;
			made.Add(copy);
			foreach (Component c in source.components)
			{
				if (!(c is Transform) && !c.destroyed)
				{
					Component d = CloneComponent(c);
					copy.Attach(d);
					map[c] = d;
				}
			}
			foreach (Transform child in from.children)
			{
				if (!child.destroyed)
				{
					Copy(child.gameObject, to, map, made);
				}
			}
			return copy;
		}

		/// <summary>
		/// A stand-in component is copied whole; a game script gets a fresh instance with its
		/// public fields copied, as Unity serialises them.
		/// </summary>
		static Component CloneComponent(Component c)
		{
			Component d = (Component)Activator.CreateInstance(c.GetType(), true);
			if (c is Behaviour)
			{
				((Behaviour)d).enabledField = ((Behaviour)c).enabledField;
			}
			bool whole = c.GetType().Assembly == typeof(Host).Assembly;
			foreach (FieldInfo f in FieldsOf(c.GetType()))
			{
				if (whole || (f.IsPublic && Serialised(f.FieldType)))
				{
					object value = f.GetValue(c);
					if (value is Array)
					{
						value = ((Array)value).Clone();
					}
					else if (value is IList && value.GetType().IsGenericType)
					{
						value = Activator.CreateInstance(value.GetType(), value);
					}
					f.SetValue(d, value);
				}
			}
			return d;
		}

		static bool Serialised(Type t)
		{
			if (t.IsArray)
			{
				return Serialised(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Serialised(t.GetGenericArguments()[0]);
			}
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in FieldsOf(c.GetType()))
			{
				object value = f.GetValue(c);
				Object o = value as Object;
				Object mapped;
				if (!(o is null) && map.TryGetValue(o, out mapped))
				{
					f.SetValue(c, mapped);
				}
				else if (value is IList && !(value is ArrayList))
				{
					IList list = (IList)value;
					for (int i = 0; i < list.Count; i++)
					{
						o = list[i] as Object;
						if (!(o is null) && map.TryGetValue(o, out mapped))
						{
							list[i] = mapped;
						}
					}
				}
			}
		}

		/// <summary>
		/// The instance fields below Component, Behaviour and MonoBehaviour.
		/// </summary>
		static FieldInfo[] FieldsOf(Type type)
		{
			FieldInfo[] found;
			if (fields.TryGetValue(type, out found))
			{
				return found;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsInitOnly)
					{
						list.Add(f);
					}
				}
			}
			found = list.ToArray();
			fields[type] = found;
			return found;
		}
	}
}
