// Stand-in for the Unity engine: the layer mask (one bit for each of the 32 layers). Only the members the game uses.
namespace UnityEngine
{
	/// <summary>
	/// A set of layers as a bit mask, interchangeable with its int value.
	/// </summary>
	public struct LayerMask
	{
		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}
}
