// Stand-in for the Unity engine (UnityEngine): time, input, console, saved preferences and the
// inspector attributes. The host (EngineHost) sets the time and feeds the input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public enum KeyCode { Keypad2, Keypad4, Keypad5, Keypad6, Keypad8 }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		/// <summary>True in the frame in which the key went down.</summary>
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		/// <summary>"Horizontal" and "Vertical" go from -1 to 1.</summary>
		public static float GetAxis(string axisName) { float value; return axes.TryGetValue(axisName, out value) ? value : 0; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
		/// <summary>Lines drawn in the editor's scene view; there is none here.</summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
	}

	/// <summary>Kept in memory for the run.</summary>
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		public static void SetString(string key, string value) { values[key] = value; }
		public static string GetString(string key, string defaultValue = "") { string value; return values.TryGetValue(key, out value) ? value : defaultValue; }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}

namespace UnityEngine.UI
{
	public class Text : Behaviour { public string text = string.Empty; }
	public class InputField : Behaviour { public string text = string.Empty; }
	public class Image : Behaviour { public Color color = Color.white; public float fillAmount = 1; }
	public class RawImage : Behaviour { public Texture texture; }
	public class Button : Behaviour { public bool interactable = true; }
	public class Dropdown : Behaviour
	{
		public int value;
		public List<OptionData> options = new List<OptionData>();
		public class OptionData
		{
			public string text;
			public OptionData(string text) { this.text = text; }
		}
	}
}
