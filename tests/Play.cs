using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Starts each test as the player starts the game: a fresh run in its own data folder, with the
/// game's static state back to how it begins.
/// </summary>
public static class Play
{
	static readonly Type[] statics = { typeof(Global), typeof(ConstValue), typeof(PosProperty), typeof(GameFacebook), typeof(GLeaderboard), typeof(MyAdMobManager), typeof(MyTwitter) };
	static Dictionary<FieldInfo, object> initial;

	public static void Fresh(string scene)
	{
		Scenes.Setup();
		Host.Reset(Path.Combine(Directory.CreateTempSubdirectory("bus").FullName, "Data"), 7);
		if (initial == null)
		{
			initial = new Dictionary<FieldInfo, object>();
			foreach (Type t in statics)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!f.IsLiteral && !f.IsInitOnly)
					{
						initial[f] = f.GetValue(null);
					}
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> field in initial)
		{
			if (field.Value is IList)
			{
				((IList)field.Key.GetValue(null)).Clear();
			}
			else
			{
				field.Key.SetValue(null, field.Value);
			}
		}
		if (scene != null)
		{
			Host.Load(scene);
		}
	}

	/// <summary>
	/// Changes the save file as a run that ended that way would have left it.
	/// </summary>
	public static void Save(Action<csUserData> change)
	{
		csSaveLoad io = new csSaveLoad();
		csUserData data = io.LoadXML();
		change(data);
		io.CreateXML(data);
	}

	public static csUserData Saved()
	{
		return new csSaveLoad().LoadXML();
	}

	public static List<string> Run(params string[] commands)
	{
		List<string> lines = new List<string>();
		foreach (string command in commands)
		{
			lines.AddRange(Commands.Run(command));
		}
		return lines;
	}

	public static GameObject Named(string name)
	{
		foreach (GameObject go in Host.Objects)
		{
			if (go.name == name && go.activeInHierarchy)
			{
				return go;
			}
		}
		return null;
	}

	public static T Get<T>(string name) where T : Component
	{
		return Named(name).GetComponent<T>();
	}

	public static string Label(string name)
	{
		return Get<UILabel>(name).text;
	}
}
