// A stand-in for the Unity engine, not the engine (nothing is drawn): renderers, materials,
// textures and the immediate-mode GUI, with the members that the scripts in src/ call.
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Renderer : Component {
		public Material[] materials = new Material[0];
	}

	public sealed class Material : Object {
		public Color color = new Color(1, 1, 1);
		public Texture2D mainTexture;
	}

	public sealed class Texture2D : Object {
		public readonly int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public enum TextAnchor { MiddleLeft }

	public sealed class GUIStyleState {
		public Texture2D background;
		public Color textColor;
	}

	public sealed class GUIStyle {
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
		public int fontSize;
		public TextAnchor alignment;
	}

	public sealed class GUISkin : Object {
		public GUIStyle button = new GUIStyle(), label = new GUIStyle(), box = new GUIStyle();
	}

	public static class GUI {
		static GUISkin current;
		public static GUISkin skin { get => current; set => current = value ?? new GUISkin(); }

		// the texts drawn this frame, which the host shows
		public static readonly List<string> labels = new List<string>();

		public static void Box(Rect position, Texture2D image) { }
		public static void Label(Rect position, string text) { labels.Add(text); }

		// true in the frame that the left button is released over it; y counts from the top of the screen
		public static bool Button(Rect position, string text) =>
			Input.GetMouseButtonUp(0) && position.Contains(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
	}
}
