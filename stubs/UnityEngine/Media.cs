// Stand-in for the Unity engine, which is not rebuilt here: camera, animation, audio and textures,
// with no rendering and no sound. Cameras and animations keep the state the scripts read.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Camera : Behaviour {
		public static Camera main {
			get {
				GameObject go = GameObject.FindWithTag("MainCamera");
				return go == null ? null : go.GetComponent<Camera>();
			}
		}
	}

	public enum WrapMode {
		Once = 1,
		Loop = 2
	}

	public enum QueueMode {
		PlayNow = 2
	}

	public sealed class AnimationState {
		public string name;
		public WrapMode wrapMode;
		public int layer;
		internal float length;
	}

	public sealed class Animation : Behaviour, IEnumerable {
		readonly List<AnimationState> clips = new List<AnimationState>();
		string playing;
		float ends;
		public WrapMode wrapMode;

		// For the host, which gives the object its clips: one with a length plays once, for that
		// many seconds; one without loops.
		public void AddClip(string name, float length = 0) {
			clips.Add(new AnimationState { name = name, length = length });
		}

		// Null for a clip the object lacks.
		public AnimationState this[string name] {
			get { return clips.Find(c => c.name == name); }
		}

		public IEnumerator GetEnumerator() {
			return clips.GetEnumerator();
		}

		public bool IsPlaying(string name) {
			return playing == name && (this[name].length == 0 || Time.time < ends);
		}

		public void Stop() {
			playing = null;
		}

		public void CrossFade(string animation) {
			Play(animation);
		}

		public void CrossFadeQueued(string animation) {
			Play(animation);
		}

		public void PlayQueued(string animation, QueueMode queue) {
			Play(animation);
		}

		void Play(string animation) {
			if(this[animation] != null) {
				playing = animation;
				ends = Time.time + this[animation].length;
			}
		}

		internal override void CopyFrom(Component original) {
			base.CopyFrom(original);
			foreach(AnimationState clip in ((Animation)original).clips) {
				clips.Add(new AnimationState { name = clip.name, wrapMode = clip.wrapMode, layer = clip.layer, length = clip.length });
			}
		}
	}

	public sealed class AudioClip : Object {
	}

	public sealed class AudioSource : Behaviour {
		public AudioClip clip;

		public void Play() {
		}

		public void PlayOneShot(AudioClip clip) {
		}
	}

	public sealed class Texture2D : Object {
		public Texture2D(int width, int height) {
		}

		public void SetPixels(Color[] colors) {
		}

		public void Apply() {
		}
	}
}
