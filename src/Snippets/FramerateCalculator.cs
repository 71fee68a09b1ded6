namespace Snippets
{
	/// <summary>
	/// Counts the drawn game frames per second (for profiling).
	/// </summary>
	public static class FramerateCalculator
	{
		static int frames;
		static int milis;
		static float framerate;

		public static void newFrame(TordeNoTime t)
		{
			frames++;
			milis += t.milisThisFrame;
			if (milis >= 1000)
			{
				framerate = frames * 1000f / milis;
				frames = 0;
				milis = 0;
			}
		}

		public static void reset()
		{
			frames = 0;
			milis = 0;
			framerate = 0;
		}
	}
}
