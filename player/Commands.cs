/*
 * Parses one console line into words and runs the matching command against Host, the scene and the
 * game's scripts. It then appends Host's queued events, so every call reports what happened since
 * the last. Run catches any exception from a command and turns it into one line starting with ?,
 * so a bad argument or a missing object ends only that command. The bus commands (rpm, hit,
 * ground, place) find the bus through the MainBus tag and its wheels through the paths Assets
 * builds. get walks objects, components and members by reflection and prints the result with
 * Format.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The typed commands of the console player, each run between frames; each returns the lines to
/// print: its own answer, then the events since the last command.
/// </summary>
public static class Commands
{
	public static List<string> Run(string line)
	{
		List<string> output = new List<string>();
		// Null separators split on any whitespace, and RemoveEmptyEntries drops runs of spaces. A
		// blank line runs nothing but still returns the events.
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		try
		{
			if (w.Length > 0)
			{
				Do(w, output);
			}
		}
		catch (Exception e)
		{
			// An unknown key name, for example, prints "? key Foo: " followed by Enum.Parse's
			// message.
			output.Add("? " + line.Trim() + ": " + e.Message);
		}
		// The events are appended after an error as well.
		output.AddRange(Host.TakeEvents());
		return output;
	}

	static float F(string s)
	{
		// Invariant culture makes "0.5" parse the same way whatever the machine's locale.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static void Do(string[] w, List<string> output)
	{
		// Arguments are indexed without a length check. A missing argument raises
		// IndexOutOfRangeException, which Run reports like any other error.
		switch (w[0])
		{
			case "wait": Host.Run(F(w[1])); break;
			case "send": Send(w[1]); break;
			case "click": Host.SendMessage(Named(w[1]), "OnClick", null); break;
			case "load": Application.LoadLevel(w[1]); break;
			case "mouse": Host.Mouse(F(w[1]), F(w[2])); break;
			case "release": Host.Release(); break;
			case "key": Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1]), true); break;
			case "keyup": Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1]), false); break;
			case "axis": Host.Axis(w[1], F(w[2])); break;
			case "tilt": Host.Tilt(new Vector3(F(w[1]), F(w[2]), F(w[3]))); break;
			case "web": Host.Web(w[1], w[2]); break;
			case "friend": Host.Friend(w[1], uint.Parse(w[2])); break;
			case "platform": Host.Platform((RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), w[1])); break;
			case "touch": Host.Finger(int.Parse(w[1]), F(w[2]), F(w[3])); break;
			case "lift": Host.Lift(int.Parse(w[1])); break;
			case "ground": Ground(w[1]); break;
			case "rpm":
				List<WheelCollider> wheels = Wheels();
				foreach (WheelCollider wheel in wheels)
				{
					Host.Wheel(wheel, F(w[1]));
				}
				// The body rolls with its wheels, as the physics would move it.
				Transform bus = Bus().transform;
				// The speed is the circumference times revolutions per second, taken from the
				// first wheel. With a radius of 0.5 and "rpm 600", that is 2π·0.5·10 ≈ 31.4 units
				// a second along the bus's forward.
				bus.rigidbody.velocity = bus.forward * (wheels[0].radius * 2f * Mathf.PI * F(w[1]) / 60f);
				break;
			case "hit":
				// A throwaway object with the given tag is collided with the bus and then
				// destroyed, so the scripts see a hit by something of that tag.
				GameObject other = Build.Tagged("hit " + w[1], w[1], null);
				Host.Collide(Bus(), other);
				UnityEngine.Object.Destroy(other);
				break;
			case "place": Place(w); break;
			// Echoes the arguments back: "get Road csPieceRoad.curPos" prints "Road
			// csPieceRoad.curPos = " followed by that Transform's name.
			case "get": output.Add(string.Join(" ", w, 1, w.Length - 1) + " = " + Format(Get(w[1], w[2]))); break;
			default: throw new ArgumentException("unknown command");
		}
	}

	/// <summary>
	/// A tap on the button bound to the handler: the first script in the scene that has it gets
	/// it, with the button (the object named as the handler's start) where it takes one. A hidden
	/// or disabled button takes no tap, as in NGUI.
	/// </summary>
	static void Send(string handler)
	{
		GameObject button = null;
		foreach (GameObject go in Host.Objects)
		{
			// The button is the object with the longest name over three characters that begins the
			// handler, ignoring case. For handler btnPlayClick, an object btnPlay beats one named
			// btnP.
			if (go.name.Length > 3 && handler.StartsWith(go.name, StringComparison.OrdinalIgnoreCase) && (button == null || go.name.Length > button.name.Length))
			{
				button = go;
			}
		}
		// Only the chosen button is checked. If no name matches, the handler is still sent, with
		// the receiving object itself as its argument.
		if (button != null && (!button.activeInHierarchy || (button.GetComponent<UIButton>() != null && !button.GetComponent<UIButton>().isEnabled)))
		{
			throw new ArgumentException(button.name + " is " + (button.activeInHierarchy ? "disabled" : "hidden"));
		}
		foreach (GameObject go in Host.Objects)
		{
			if (go.activeInHierarchy)
			{
				foreach (Component c in Host.Components(go))
				{
					// Only one object is reached: the first active object, in Host.Objects order,
					// that has an enabled script Host.Has reports as holding the handler.
					if (c is MonoBehaviour && ((MonoBehaviour)c).enabled && Host.Has((MonoBehaviour)c, handler))
					{
						Host.SendMessage(go, handler, button ?? go);
						return;
					}
				}
			}
		}
		throw new ArgumentException("no script in the scene has " + handler);
	}

	static GameObject Named(string name)
	{
		// A leading # looks up by tag and takes the first result. Otherwise the first active
		// object with exactly that name is returned.
		if (name.StartsWith("#"))
		{
			GameObject[] tagged = GameObject.FindGameObjectsWithTag(name.Substring(1));
			return tagged.Length > 0 ? tagged[0] : null;
		}
		foreach (GameObject go in Host.Objects)
		{
			if (go.name == name && go.activeInHierarchy)
			{
				return go;
			}
		}
		return null;
	}

	static GameObject Bus()
	{
		GameObject bus = Named("#MainBus");
		if (bus == null)
		{
			throw new ArgumentException("no bus in the scene");
		}
		return bus;
	}

	static List<WheelCollider> Wheels()
	{
		List<WheelCollider> wheels = new List<WheelCollider>();
		foreach (string id in new string[] { "FL", "FR", "BL", "BR" })
		{
			// Relies on the hierarchy Assets.Body builds. The order FL, FR, BL, BR makes
			// wheels[0], used by rpm, the front left wheel.
			wheels.Add((WheelCollider)Bus().transform.FindChild("Wheel/Wheel_" + id + "/Wheel_" + id + "_Collider").collider);
		}
		return wheels;
	}

	/// <summary>
	/// All four wheels on the first active collider with the tag, touching it one radius below
	/// their centre; "none" lifts them.
	/// </summary>
	static void Ground(string tag)
	{
		Collider ground = null;
		if (tag != "none")
		{
			foreach (GameObject go in GameObject.FindGameObjectsWithTag(tag))
			{
				if (go.GetComponent<Collider>() != null)
				{
					ground = go.GetComponent<Collider>();
					break;
				}
			}
			if (ground == null)
			{
				throw new ArgumentException("no ground tagged " + tag);
			}
		}
		foreach (WheelCollider wheel in Wheels())
		{
			// The contact point is one radius below each wheel's centre along its own up. For
			// "none", ground stays null and Host.Ground is given null.
			Host.Ground(wheel, ground, wheel.transform.position - wheel.transform.up * wheel.radius);
		}
	}

	static void Place(string[] w)
	{
		Transform bus = Bus().transform;
		if (w[1] == "park")
		{
			csGlobal global = bus.GetComponent<csGlobal>();
			// "place park" needs csGlobal on the bus. Any other form takes x y z and a yaw, as in
			// "place 0 0 10 90".
			bus.position = global.MainBusEndPos;
			bus.eulerAngles = global.MainBusEndEuler;
		}
		else
		{
			bus.position = new Vector3(F(w[1]), F(w[2]), F(w[3]));
			bus.eulerAngles = new Vector3(0f, F(w[4]), 0f);
		}
	}

	/// <summary>
	/// OBJECT Component.member[.member], OBJECT a name or #TAG; or Class member[.member] for a
	/// static one. A step may be a field or property, a list index, or a component's type name.
	/// </summary>
	static object Get(string target, string path)
	{
		string[] steps = path.Split('.');
		object value = Named(target);
		int first = 0;
		if (value == null)
		{
			// A name with no matching object is tried as a class, first in the Game assembly and
			// then in Stubs. Its first step must then be a static member.
			Type type = Type.GetType(target + ", Game") ?? Type.GetType(target + ", Stubs");
			if (type == null)
			{
				throw new ArgumentException("no object or class " + target);
			}
			value = Member(null, type, steps[0]);
			first = 1;
		}
		for (int i = first; i < steps.Length; i++)
		{
			value = Step(value, steps[i]);
		}
		return value;
	}

	static object Step(object value, string step)
	{
		int index;
		if (value is IList && int.TryParse(step, out index))
		{
			return ((IList)value)[index];
		}
		GameObject go = value is Component ? ((Component)value).gameObject : value as GameObject;
		if (go != null)
		{
			foreach (Component c in Host.Components(go))
			{
				if (c.GetType().Name == step)
				{
					return c;
				}
			}
		}
		return Member(value, value.GetType(), step);
	}

	static object Member(object owner, Type type, string name)
	{
		// A null owner means a static lookup. Public and non-public members are both searched,
		// fields before properties, from the type up through its bases, so a private member of a
		// base class is found too.
		BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | (owner == null ? BindingFlags.Static : BindingFlags.Instance);
		for (Type t = type; t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, flags | BindingFlags.DeclaredOnly);
			if (f != null)
			{
				return f.GetValue(owner);
			}
			PropertyInfo p = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
			if (p != null)
			{
				return p.GetValue(owner);
			}
		}
		throw new ArgumentException("no member " + name + " in " + type.Name);
	}

	static string Format(object value)
	{
		// The second test catches destroyed Unity objects, which compare equal to null through
		// Unity's overloaded operator; they print as null, not by name.
		if (value == null || (value is UnityEngine.Object && !(UnityEngine.Object)value))
		{
			return "null";
		}
		if (value is UnityEngine.Object)
		{
			return ((UnityEngine.Object)value).name;
		}
		// Primitive numbers print in invariant culture; enums fall through to ToString.
		if (value is IFormattable && !(value is Enum) && value.GetType().IsPrimitive)
		{
			return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
		}
		if (value is IList)
		{
			List<string> items = new List<string>();
			foreach (object item in (IList)value)
			{
				items.Add(Format(item));
			}
			return "[" + string.Join(", ", items) + "]";
		}
		Type type = value.GetType();
		// Plain structs outside UnityEngine print their public fields, as in {id=3, ok=True}.
		// Unity's own structs, such as Vector3, use their ToString.
		if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.Namespace != "UnityEngine")
		{
			List<string> fields = new List<string>();
			foreach (FieldInfo f in type.GetFields())
			{
				fields.Add(f.Name + "=" + Format(f.GetValue(value)));
			}
			return "{" + string.Join(", ", fields) + "}";
		}
		return value.ToString();
	}
}
