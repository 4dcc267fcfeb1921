// Stand-in for the Unity engine: animators, animations, particle systems and audio as data holders (nothing moves, shows or sounds).
// An animator plays the clips its scene gives it: a trigger or Play enters a clip's state, and after the clip's length its
// events go out by SendMessage to its object and it returns to its idle state.
using System.Collections.Generic;

namespace UnityEngine;

public class Animator : Behaviour {
	Dictionary<string, object> parameters = new Dictionary<string, object>();
	// The state the animator is in; Play sets it, and a scene may set it as its clips would.
	public string stateName = "";
	public string idleState = "";
	public List<AnimationClip> clips = new List<AnimationClip>();
	AnimationClip playing;
	double end;

	// A clip of the scene's, entered by its trigger or by Play(name), calling its events when it ends.
	public Animator Clip(string name, float length, string trigger, params string[] events) {
		clips.Add(new AnimationClip { name = name, length = length, trigger = trigger, events = events });
		return this;
	}

	void Enter(AnimationClip clip) {
		if (clip == null) return;
		stateName = clip.name;
		playing = clip;
		end = Time.t + clip.length;
	}

	internal void Tick() {
		if (playing == null || Time.t < end) return;
		AnimationClip clip = playing;
		playing = null;
		stateName = idleState;
		if (isActiveAndEnabled) foreach (string e in clip.events) go.SendMessage(e, null, SendMessageOptions.DontRequireReceiver);
	}

	T Get<T>(string name) => parameters.TryGetValue(name, out object v) && v is T t ? t : default;
	public void SetTrigger(string name) {
		parameters[name] = true;
		Enter(clips.Find(c => c.trigger == name));
	}
	public void SetBool(string name, bool value) { parameters[name] = value; }
	public bool GetBool(string name) => Get<bool>(name);
	public void SetInteger(string name, int value) { parameters[name] = value; }
	public void Play(string stateName) {
		this.stateName = stateName;
		Enter(clips.Find(c => c.name == stateName));
	}
	public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { name = stateName };
	// States change at once here, with no transitions between them.
	public bool IsInTransition(int layerIndex) => false;
}

public class AnimationClip : Object {
	public float length;
	public string trigger;
	public string[] events;
}

public struct AnimatorStateInfo {
	internal string name;
	public bool IsName(string name) => this.name == name;
}

public class Animation : Behaviour {
	public bool isPlaying;
	public string lastPlayed;

	public bool Play() {
		isPlaying = true;
		return true;
	}
	public bool Play(string animation) {
		lastPlayed = animation;
		return Play();
	}
}

public class ParticleSystem : Component {
	public bool isPlaying;
	internal MinMaxGradient startColor = new MinMaxGradient(Color.white);

	public MainModule main => new MainModule { system = this };

	public void Play() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = true; }
	public void Stop() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = false; }
	public void Clear() { }

	public struct MainModule {
		internal ParticleSystem system;
		public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
	}

	public struct MinMaxGradient {
		public Color color;
		public MinMaxGradient(Color color) { this.color = color; }
		public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
	}
}

public static class AudioListener {
	public static float volume = 1f;
}

public class AudioClip : Object { }

public class AudioSource : Behaviour {
	public AudioClip clip;
	public bool loop;
	public bool isPlaying;

	public void Play() { isPlaying = clip != null; }
	public void Stop() { isPlaying = false; }
	public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
	public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
}
