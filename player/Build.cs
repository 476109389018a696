using UnityEngine;

/// <summary>
/// Shorthands the scene and asset builders share.
/// </summary>
public static class Build
{
	/// <summary>
	/// A child starts at its parent's origin, as one placed under it in the editor.
	/// </summary>
	public static GameObject Make(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
		}
		return go;
	}

	public static GameObject Make(string name, Transform parent, float x, float y, float z)
	{
		GameObject go = Make(name, parent);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	public static GameObject Tagged(string name, string tag, Transform parent)
	{
		GameObject go = Make(name, parent);
		go.tag = tag;
		return go;
	}

	public static T Child<T>(Transform parent, string name) where T : Component, new()
	{
		return Make(name, parent).AddComponent<T>();
	}

	public static void Children(Transform parent, params string[] names)
	{
		foreach (string name in names)
		{
			Make(name, parent);
		}
	}

	public static void Children<T>(Transform parent, params string[] names) where T : Component, new()
	{
		foreach (string name in names)
		{
			Child<T>(parent, name);
		}
	}

	/// <summary>
	/// An object that starts switched off, so its scripts wake when it is switched on.
	/// </summary>
	public static GameObject Hidden(string name, Transform parent)
	{
		GameObject go = Make(name, parent);
		go.SetActive(false);
		return go;
	}

	public static Camera Cam(string name, string tag, Transform parent)
	{
		GameObject go = Make(name, parent);
		if (tag != null)
		{
			go.tag = tag;
		}
		return go.AddComponent<Camera>();
	}

	public static Material Skin(string name)
	{
		return new Material(Shader.Find(name));
	}
}
