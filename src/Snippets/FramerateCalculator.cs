namespace Snippets
{
	/// <summary>
	/// The frames-per-second counter of the profiling builds. Nothing in the game reads the rate, so
	/// nothing is counted.
	/// </summary>
	public static class FramerateCalculator
	{
		public static void newFrame(TordeNoTime t)
		{
		}

		public static void reset()
		{
		}
	}
}
