// Stand-in for the Unity engine: audio. Sources keep their settings and know whether they would be playing; no sound is made.

namespace UnityEngine
{
	/// <summary>
	/// Plays a clip: after Play it counts as playing until Stop, or until the clip's length has passed unless it loops.
	/// Time is real time, so sounds run on while the game is paused.
	/// </summary>
	public class AudioSource : Behaviour
	{
		bool playing;
		float startedAt;

		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public bool bypassEffects;
		public float maxDistance = 500f;
		public AudioRolloffMode rolloffMode;

		public void Play()
		{
			playing = true;
			startedAt = Time.realtimeSinceStartup;
		}

		public void Stop()
		{
			playing = false;
		}

		public bool isPlaying
		{
			get { return playing && clip != null && (loop || Time.realtimeSinceStartup - startedAt < clip.length); }
		}
	}

	/// <summary>
	/// A sound asset with no samples; only its length.
	/// </summary>
	public class AudioClip : Object
	{
		/// <summary>
		/// In seconds; a placeholder clip lasts one second.
		/// </summary>
		public float length { get; } = 1f;
	}

	/// <summary>
	/// The ears of the scene (usually on the camera).
	/// </summary>
	public class AudioListener : Behaviour
	{
	}

	public enum AudioRolloffMode
	{
		Logarithmic,
		Linear
	}
}
