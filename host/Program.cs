using System;

/// <summary>
/// The start of the game: builds the scenes the scripts load and runs the frame loop.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
