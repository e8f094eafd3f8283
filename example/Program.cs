// The start: does Unity's part. Registers the scenes, loads Logo, steps frames and reads the
// user's input as typed commands, one a line; prints the screen's stand-in on "show".
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	const string help = "commands: run N | load SCENE | hold axis NAME VALUE | release axis NAME | hold key KEY | release key KEY | click NAME | mouseup NAME | slider NAME VALUE | show | quit";

	public static void Main(string[] args)
	{
		// Logging is on only when GAME_LOG is exactly "1". Any other value, or no variable, turns
		// it off.
		Debug.enabled = Environment.GetEnvironmentVariable("GAME_LOG") == "1";
		Scenes.RegisterAll();
		Host.LoadScene("Logo");
		Console.WriteLine("scene Logo; " + help);
		string line;
		// The quit flag is checked before ReadLine. Once a quit command or a game script has
		// called Application.Quit, no further line is read.
		while (!Host.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines starting with # are skipped without being echoed, so a command
			// file can carry comments.
			if (w.Length == 0 || w[0].StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			// Any exception from a command prints its message and the help text, and the loop goes
			// on. This covers a missing word (index out of range), a bad number or an unknown key
			// name.
			try { Command(w); }
			catch (Exception e) { Console.WriteLine("bad command (" + e.Message + "); " + help); }
		}
		Console.WriteLine(Host.quitRequested ? "application quit" : "end of input");
	}

	/// <summary>
	/// The invariant culture makes "0.5" parse the same whatever the machine's locale is.
	/// </summary>
	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void Command(string[] w)
	{
		switch (w[0])
		{
			// N is parsed as a float and then truncated, so "run 2.9" runs 2 frames.
			case "run": Host.Run((int)Number(w[1])); Console.WriteLine("scene " + Host.currentScene + ", frame " + Host.frameCount); break;
			case "load":
				if (Host.HasScene(w[1])) Host.LoadScene(w[1]); else Console.WriteLine("no scene " + w[1]);
				break;
			case "hold":
			case "release":
				bool hold = w[0] == "hold";
				// Releasing an axis sets it to 0 instead of removing it. Any value word after the
				// axis name is ignored on release.
				if (w[1] == "axis") Input.SetAxis(w[2], hold ? Number(w[3]) : 0);
				else if (w[1] == "key") Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[2], true), hold);
				else throw new ArgumentException("axis or key");
				break;
			case "click":
			case "mouseup":
				GameObject go = Find(w[1]);
				if (go == null) { Console.WriteLine("no active object " + w[1]); break; }
				// The release flag is set before OnMouseOver is sent. A handler that checks
				// Input.GetMouseButtonUp(0) therefore sees the release.
				if (w[0] == "mouseup") Input.SetMouseButtonUp();
				go.SendMessage(w[0] == "click" ? "OnClick" : "OnMouseOver", SendMessageOptions.DontRequireReceiver);
				break;
			case "slider":
				GameObject s = Find(w[1]);
				if (s == null || s.GetComponent<UISlider>() == null) { Console.WriteLine("no slider " + w[1]); break; }
				// Assigning through the property clamps the value to 0..1. It also notifies the
				// slider's eventReceiver only when the value changes.
				s.GetComponent<UISlider>().sliderValue = Number(w[2]);
				break;
			case "show": Show(); break;
			case "quit": Application.Quit(); break;
			default: Console.WriteLine("unknown command " + w[0] + "; " + help); break;
		}
	}

	/// <summary>
	/// Joins names from the root down with slashes, for example
	/// UIPrefab/Camera/Options/MasterSlider.
	/// </summary>
	static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

	/// <summary>An active object by name, or by the end of its path such as Win/butt_Exit.</summary>
	static GameObject Find(string name)
	{
		// The first match in Host.FindAll order is returned. With duplicate names such as
		// butt_Back, give a path end such as Help/butt_Back to choose one.
		foreach (Transform t in Host.FindAll<Transform>())
			if (t.name == name || Path(t).EndsWith("/" + name)) return t.gameObject;
		return null;
	}

	static void Show()
	{
		Console.WriteLine("scene " + Host.currentScene + ", time scale " + Time.timeScale + ", volume " + AudioListener.volume.ToString("F2"));
		foreach (Transform t in Host.FindAll<Transform>())
		{
			string path = Path(t);
			// && binds tighter than ||. An object counts as a window if it is a direct child of an
			// object named Camera, or if it is tagged UI.
			if (t.parent != null && t.parent.name == "Camera" || t.tag == "UI") Console.WriteLine("  window " + path);
			UILabel label = t.GetComponent<UILabel>();
			if (label != null) Console.WriteLine("  label " + path + " = " + label.text);
			UISlider slider = t.GetComponent<UISlider>();
			if (slider != null) Console.WriteLine("  slider " + path + " = " + slider.sliderValue.ToString("F2"));
			// The stage bike carries BikeControl, and race bikes carry CarController2D.
			if (t.GetComponent<BikeControl>() != null || t.GetComponent<CarController2D>() != null)
				Console.WriteLine("  bike " + t.name + " at " + t.position);
		}
	}
}
