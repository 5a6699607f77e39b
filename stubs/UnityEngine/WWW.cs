// Stand-in for the Unity engine: web download and ping. There is no network here: downloads fail at once and pings never return; nothing is sent.

namespace UnityEngine
{
	/// <summary>
	/// A download that is done as soon as it is made, with the error "no network" and empty text.
	/// </summary>
	public class WWW
	{
		public WWW(string url)
		{
		}

		public bool isDone
		{
			get { return true; }
		}

		public string text
		{
			get { return ""; }
		}

		public string error
		{
			get { return "no network"; }
		}
	}

	/// <summary>
	/// A ping that never gets an answer.
	/// </summary>
	public class Ping
	{
		public Ping(string address)
		{
		}

		public bool isDone
		{
			get { return false; }
		}
	}
}
