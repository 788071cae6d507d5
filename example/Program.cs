// The start: does the engine's part and no more. It loads the scene, runs 30 frames a second in
// real time and takes the player's input from standard input, one command a line:
//   click <object> <method> [argument]  a public method of a component of the object (a button)
//   key <KeyCode>                       a key press, e.g. key Keypad5
//   move <x> <y>                        the movement input from -1 to 1, held until changed
//   type <object> <text>                text into an input field, or an option index into a dropdown
//   wait <seconds>                      let the game run
//   look                                the active displays and their texts, the debug messages,
//                                       the active camera, the characters with health, position
//                                       and the name (and photo) on their panel
// Objects are named as in the scene, or by the end of a path such as LocalSavedContent/Name.
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	private const float FrameTime = 1f / 30;
	private static readonly Stopwatch clock = Stopwatch.StartNew();
	private static long frames;

	public static void Main()
	{
		Scene.Load();
		Run(FrameTime);
		Console.WriteLine("Ready: click, key, move, type, wait, look (see example/Program.cs).");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			try { Console.Write(Command(words)); }
			catch (Exception failure) { Console.WriteLine("? " + failure.Message); }
		}
	}

	/// <summary>Carries out one command and returns what it shows.</summary>
	public static string Command(string[] words)
	{
		string argument = words.Length > 2 ? words[2] : null;
		switch (words[0])
		{
			case "click":
				Click(Find(words[1]), argument == null ? new string[0] : argument.Split(new[] { ' ' }, 2));
				break;
			case "key":
				EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
				break;
			case "move":
				EngineHost.SetAxis("Horizontal", float.Parse(words[1]));
				EngineHost.SetAxis("Vertical", float.Parse(argument));
				break;
			case "type":
				GameObject field = Find(words[1]);
				if (field.GetComponent<Dropdown>() != null) field.GetComponent<Dropdown>().value = int.Parse(argument);
				else field.GetComponent<InputField>().text = argument ?? string.Empty;
				break;
			case "wait":
				Run(float.Parse(words[1]));
				return string.Empty;
			case "look":
				return Look();
			default:
				throw new ArgumentException("unknown command " + words[0]);
		}
		Run(FrameTime);
		return string.Empty;
	}

	/// <summary>Frames at 30 a second, kept in step with the clock.</summary>
	private static void Run(float seconds)
	{
		for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / FrameTime)); i++)
		{
			EngineHost.Frame(FrameTime);
			frames++;
			long ahead = (long)(frames * FrameTime * 1000) - clock.ElapsedMilliseconds;
			if (ahead > 0) Thread.Sleep((int)ahead);
		}
	}

	private static GameObject Find(string name)
	{
		return EngineHost.SceneObjects(true).FirstOrDefault(g => ("/" + Path(g.transform)).EndsWith("/" + name))
			?? throw new ArgumentException("no object " + name);
	}

	private static string Path(Transform node)
	{
		return node.parent == null ? node.name : Path(node.parent) + "/" + node.name;
	}

	/// <summary>Calls the method of the object's component that has it, with the argument made
	/// into the parameter's type: a number, true or false, words split at commas for a string
	/// array, or the name of an object whose component is passed.</summary>
	private static void Click(GameObject target, string[] arguments)
	{
		foreach (Component component in target.GetComponents<Component>())
		{
			MethodInfo method = component.GetType().GetMethods().FirstOrDefault(m => m.Name == arguments.FirstOrDefault()
				&& m.GetParameters().Length == arguments.Length - 1);
			if (method == null) continue;
			object[] values = method.GetParameters().Select((parameter, i) => Value(parameter.ParameterType, arguments[i + 1])).ToArray();
			try { method.Invoke(component, values); }
			catch (TargetInvocationException thrown) { EngineHost.exceptions.Add(thrown.InnerException); Console.Error.WriteLine(thrown.InnerException); }
			return;
		}
		throw new ArgumentException("no method " + arguments.FirstOrDefault() + " on " + target.name);
	}

	private static object Value(Type type, string text)
	{
		if (type == typeof(string[])) return text.Split(',');
		if (typeof(Component).IsAssignableFrom(type)) return Find(text).GetComponents<Component>().First(type.IsInstanceOfType);
		return Convert.ChangeType(text, type);
	}

	public static string Look()
	{
		Transform ui = UnityEngine.Object.FindObjectOfType<UserInterface>().transform;
		string shown = string.Empty;
		for (int i = 0; i < ui.childCount; i++)
		{
			GameObject display = ui.GetChild(i).gameObject;
			if (!display.activeSelf || display.GetComponent<RefereceIdentity>() == null) continue;
			shown += "display " + display.name + "\n";
			foreach (Text text in display.GetComponentsInChildren<Text>().Where(t => t.text.Length > 0))
				shown += "  " + Path(text.transform).Substring(Path(display.transform).Length + 1) + ": " + text.text.Replace("\n", " / ") + "\n";
		}
		string[] debug = ui.Find("Debug").GetComponent<Text>().text.Split('\n');
		shown += "debug\n" + string.Concat(debug.Take(8).Where(l => l.Length > 0).Select(l => "  " + l + "\n"));
		Transform cameras = UnityEngine.Object.FindObjectOfType<CustomCameras>().transform;
		for (int i = 0; i < cameras.childCount; i++)
			if (cameras.GetChild(i).gameObject.activeSelf) shown += "camera " + cameras.GetChild(i).name + " at " + cameras.GetChild(i).position + "\n";
		foreach (UserDataStorage character in UnityEngine.Object.FindObjectsOfType<UserDataStorage>())
		{
			CharacterStatus panel = character.characterStatus;
			shown += string.Format("{0} {1} health {2}/{3} level {4} exp {5} at {6} {7}{8}", character.name, character.teamName, character.currentHealth,
				character.maximumHealth, character.level, character.currentExp, character.transform.position,
				character.GetComponentInChildren<Animator>().currentState, character.isKilled ? " killed" : string.Empty);
			if (panel.userName != null && panel.userName.text.Length > 0) shown += ", panel: " + panel.userName.text + (panel.userPhoto.texture != null ? " with photo" : string.Empty);
			shown += "\n";
		}
		return shown;
	}
}
