/// <summary>
/// The neighbours of a ColliderNode, as indices into its six slots: the four cross directions, then
/// the UpUp and Right2 fallbacks.
/// </summary>
public enum NodeDirections
{
	Up,
	Down,
	Left,
	Right,
	UpUp,
	Right2
}
