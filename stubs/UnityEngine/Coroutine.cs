// Stand-in for the Unity engine: coroutines and what they can wait for. Waiting is counted in frames and game time.

using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Base of the values a coroutine yields to wait.
	/// </summary>
	public class YieldInstruction
	{
	}

	/// <summary>
	/// Resumes the coroutine once this many seconds of game time (scaled by Time.timeScale) have passed.
	/// </summary>
	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// A running coroutine. Yielding it waits until it ends. It runs up to its first yield when started, then
	/// once a frame after Update while what it yielded is ready: null or any other value is ready the next frame,
	/// WaitForSeconds when its time has passed, a Coroutine or an IEnumerator (run as a coroutine) when it ends,
	/// an object with an isDone property (WWW) when that is true.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;

		internal IEnumerator routine;

		/// <summary>
		/// The method name it was started by, for StopCoroutine(string); null when started from an IEnumerator.
		/// </summary>
		internal string method;

		internal bool done;

		/// <summary>
		/// The coroutine that waits for this one to end, resumed as soon as it does.
		/// </summary>
		internal Coroutine waiter;

		object waitingFor;

		float resumeAt;

		/// <summary>
		/// The frame it last ran in, so that it runs at most once a frame.
		/// </summary>
		internal int frame = -1;

		/// <summary>
		/// Whether what it waits for is ready (a small margin absorbs the rounding of the summed frame times).
		/// </summary>
		internal bool Ready
		{
			get
			{
				if (waitingFor is null || waitingFor is WaitForSeconds)
				{
					return Time.time >= resumeAt - 0.0001f;
				}
				if (waitingFor is Coroutine c)
				{
					return c.done;
				}
				PropertyInfo isDone = waitingFor.GetType().GetProperty("isDone");
				return !(isDone is null) && (bool)isDone.GetValue(waitingFor, null);
			}
		}

		internal void Step()
		{
			frame = Engine.frame;
			object yielded;
			try
			{
				if (!routine.MoveNext())
				{
					Finish();
					return;
				}
				yielded = routine.Current;
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				Finish();
				return;
			}
			waitingFor = yielded;
			resumeAt = yielded is WaitForSeconds w ? Time.time + w.seconds : float.NegativeInfinity;
			if (yielded is IEnumerator nested)
			{
				waitingFor = yielded = owner.StartCoroutine(nested);
			}
			if (yielded is Coroutine c)
			{
				if (c.done)
				{
					waitingFor = null;
				}
				else
				{
					c.waiter = this;
				}
			}
			else if (!(yielded is WaitForSeconds) && (yielded is null || yielded.GetType().GetProperty("isDone") is null))
			{
				waitingFor = null;
			}
		}

		void Finish()
		{
			done = true;
			if (!(waiter is null) && !waiter.done && ReferenceEquals(waiter.waitingFor, this))
			{
				waiter.Step();
			}
		}
	}
}
