// Stand-in for the Unity engine: legacy animation. States keep their settings and play for their length in game time; nothing moves.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// The named animation states of an object. A state is made on first use of its name, so every clip name works.
	/// </summary>
	public class Animation : Behaviour, IEnumerable
	{
		/// <summary>
		/// Instantiate leaves this out, so a clone starts without states and makes them again on first use.
		/// </summary>
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationClip clip;
		public WrapMode wrapMode;
		public bool playAutomatically = true;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s))
				{
					s = new AnimationState { name = name };
					states[name] = s;
				}
				return s;
			}
		}

		/// <summary>
		/// Plays the default clip, if there is one.
		/// </summary>
		public void Play()
		{
			if (clip != null)
			{
				Play(clip.name);
			}
		}

		/// <summary>
		/// Plays the state from its start unless it is already playing, and stops the others of its layer (or all).
		/// </summary>
		public void Play(string name, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState s = this[name];
			bool wasPlaying = IsPlaying(name);
			foreach (AnimationState o in states.Values)
			{
				if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer))
				{
					o.Stop();
				}
			}
			if (!wasPlaying)
			{
				s.time = 0f;
			}
			s.playing = true;
			s.weight = 1f;
		}

		/// <summary>
		/// Plays the state at once: there is no blending to fade.
		/// </summary>
		public void CrossFade(string name, float fadeLength = 0.3f)
		{
			Play(name);
		}

		public void Stop()
		{
			foreach (AnimationState s in states.Values)
			{
				s.Stop();
			}
		}

		public void Stop(string name)
		{
			this[name].Stop();
		}

		/// <summary>
		/// Whether the state is playing: a looping, ping-pong or clamp-forever state until stopped, any other until its length has passed.
		/// </summary>
		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			WrapMode w = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
			return s.playing && (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever || s.time < s.length);
		}

		public IEnumerator GetEnumerator()
		{
			return states.Values.GetEnumerator();
		}
	}

	/// <summary>
	/// One clip of an Animation with its play settings; it lasts one second unless set otherwise.
	/// </summary>
	public class AnimationState
	{
		internal bool playing;
		float startedAt;

		public string name;
		public float speed = 1f;
		public float weight;
		public int layer;
		public float length = 1f;
		public WrapMode wrapMode;

		/// <summary>
		/// Seconds of game time since the state was started.
		/// </summary>
		public float time
		{
			get { return Time.time - startedAt; }
			set { startedAt = Time.time - value; }
		}

		internal void Stop()
		{
			playing = false;
			weight = 0f;
		}
	}

	/// <summary>
	/// An animation asset with no keys; only its length.
	/// </summary>
	public class AnimationClip : Object
	{
		/// <summary>
		/// In seconds; a placeholder clip lasts one second.
		/// </summary>
		public float length { get; } = 1f;
	}

	/// <summary>
	/// What happens at the end of a clip; Default means the Animation's own wrap mode.
	/// </summary>
	public enum WrapMode
	{
		Default,
		Once,
		Loop,
		PingPong,
		ClampForever
	}

	public enum PlayMode
	{
		StopSameLayer,
		StopAll
	}
}
