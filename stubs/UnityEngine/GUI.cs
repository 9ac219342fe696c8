// Stand-in for the Unity engine, which is not rebuilt here: immediate-mode GUI with no rendering.
// Each call is recorded for the host to print, and a click fed by the host presses a button.
using System.Collections.Generic;

namespace UnityEngine {
	public class GUIStyle {
		public string name = string.Empty;
		public int fontSize;
	}

	public static class GUI {
		// The enclosing groups: each one's screen rect, clipped to the groups around it.
		static readonly Stack<Rect> groups = new Stack<Rect>();

		static Rect Place(Rect position) {
			if(groups.Count > 0) {
				position.x += groups.Peek().x;
				position.y += groups.Peek().y;
			}
			return position;
		}

		static Rect Clip(Rect r) {
			if(groups.Count == 0) {
				return r;
			}
			Rect g = groups.Peek();
			float left = System.Math.Max(r.x, g.x), top = System.Math.Max(r.y, g.y);
			float right = System.Math.Min(r.x + r.width, g.x + g.width), bottom = System.Math.Min(r.y + r.height, g.y + g.height);
			return new Rect(left, top, System.Math.Max(0, right - left), System.Math.Max(0, bottom - top));
		}

		// True in the pass that takes the host's click, for the first button holding its point.
		public static bool Button(Rect position, string text, GUIStyle style) {
			Rect r = Place(position);
			Engine.Record("button", text, style, r);
			if(Input.clicked && r.Contains(Input.click)) {
				Input.clicked = false;
				return true;
			}
			return false;
		}

		public static void Label(Rect position, string text, GUIStyle style) {
			Engine.Record("label", text, style, Place(position));
		}

		public static void Box(Rect position, Texture2D image) {
			Engine.Record("box", string.Empty, null, Clip(Place(position)));
		}

		public static void BeginGroup(Rect position) {
			groups.Push(Clip(Place(position)));
		}

		public static void EndGroup() {
			groups.Pop();
		}
	}

	public static class GUILayout {
		static Rect area;

		public static void BeginArea(Rect screenRect) {
			area = screenRect;
		}

		public static void EndArea() {
		}

		public static void BeginHorizontal(string style) {
		}

		public static void EndHorizontal() {
		}

		// Recorded with its area's rect.
		public static void Label(string text, GUIStyle style) {
			Engine.Record("label", text, style, area);
		}

		public static void FlexibleSpace() {
		}
	}
}
