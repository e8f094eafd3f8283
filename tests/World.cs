// Test helper: a fresh host with the start program's scenes, saved data in a new folder.
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
	public static void Start(string scene, int level = 1, int sub = 1)
	{
		// Each start uses a new temporary folder for both persistentDataPath and the current
		// directory, so no saved progress or level file from an earlier test is seen. Seed 7 makes
		// generation repeat.
		Host.Reset();
		Debug.enabled = false;
		string dir = Path.Combine(Path.GetTempPath(), "bikegame-" + Path.GetRandomFileName());
		Application.persistentDataPath = dir;
		Directory.SetCurrentDirectory(Directory.CreateDirectory(dir).FullName);
		UnityEngine.Random.InitState(7);
		AudioManager.audioManager = null;
		UIBase.uiBase = null;
		// m_isInited is reset by reflection so that init runs again. The cleared singletons are
		// also recreated by the next scene.
		typeof(cBikeGlobal).GetField("m_isInited", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		cBikeGlobal.init();
		cBikeGlobal.m_currentLevel = level;
		cBikeGlobal.m_subLevel = sub;
		cBikeGlobal.m_curBikeIndex = 1;
		Scenes.RegisterAll();
		if (scene != null) Host.LoadScene(scene);
	}

	public static GameObject Find(string path)
	{
		string[] parts = path.Split(new[] { '/' }, 2);
		GameObject root = GameObject.Find(parts[0]);
		// Only the first part goes through GameObject.Find; the rest uses transform.Find from that
		// root.
		return parts.Length == 1 ? root : root.transform.Find(parts[1]).gameObject;
	}

	public static void Click(string path) { Find(path).SendMessage("OnClick"); }

	public static T Private<T>(object o, string field)
	{
		// The field is looked up on the object's runtime type, either public or non-public.
		return (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}
}
