// The scenes, built in code by name (the engine's scene files are not written; art is a blank
// placeholder: empty objects with colliders where the game casts or collides). Each scene's own
// file holds its builder; this one registers them and holds the small helpers they share.
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Engine.Layers["UI"] = 5;
		Engine.RegisterScene("fade", MenuScenes.BuildFade);
		Engine.RegisterScene("intro", MenuScenes.BuildIntro);
		Engine.RegisterScene("menu", MenuScenes.BuildMenu);
		foreach (string stage in StageScene.Names)
			Engine.RegisterScene(stage, () => StageScene.Build(stage));
		Engine.RegisterScene("NetScene", NetScene.Build);
	}

	/// <summary>An empty object, under a parent, at a local position.</summary>
	public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>An empty object with a component, as Obj.</summary>
	public static T Obj<T>(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0) where T : Component =>
		Obj(name, parent, x, y, z).AddComponent<T>();

	/// <summary>A box collider of the given size on the object.</summary>
	public static BoxCollider Box(GameObject go, float size = 1f, bool trigger = false)
	{
		var box = go.AddComponent<BoxCollider>();
		box.size = Vector3.one * size;
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>A prefab root: outside the scene, to instantiate from.</summary>
	public static GameObject Prefab(string name) => Engine.MakePrefab(name);

	/// <summary>Sets fields by name, private [SerializeField] ones too, as the editor does: name, value, name, value...</summary>
	public static T Set<T>(T target, params object[] fields)
	{
		for (int i = 0; i < fields.Length; i += 2)
			target.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, fields[i + 1]);
		return target;
	}

	public static AudioClip Clip(string name, float length = 1f) => new AudioClip(name, length);
}
