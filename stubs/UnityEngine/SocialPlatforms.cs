// Stand-in for the Unity engine: the UnityEngine.SocialPlatforms namespace. The game only names it in a using; nothing from it is used.

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Makes the namespace exist.
	/// </summary>
	internal static class Marker
	{
	}
}
