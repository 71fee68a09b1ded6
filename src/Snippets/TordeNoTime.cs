using System;

namespace Snippets
{
	/// <summary>
	/// The game's clock, filled once per Update and once per Draw from MonoGame's GameTime and handed
	/// to everything that moves or pulses.
	/// </summary>
	public class TordeNoTime
	{
		/// Game time in milliseconds since the start.
		public int totalMilis;
		/// Length of this frame; XNAMain clamps it (50 ms in Update, 100 ms in Draw).
		public int milisThisFrame;
		public float secondsThisFrame;

		// Draw sees the same total as the Update before it, so Update frames and Draw frames each keep
		// their own last and previous totals.
		int[] lastTotalMilis = new int[2];
		int[] previousTotalMilis = new int[2];
		int frameKind;

		public void getDataFromTimespans(TimeSpan elapsed, TimeSpan total, bool isUpdate)
		{
			frameKind = isUpdate ? 0 : 1;
			previousTotalMilis[frameKind] = lastTotalMilis[frameKind];
			lastTotalMilis[frameKind] = totalMilis = (int)total.TotalMilliseconds;
			milisThisFrame = (int)elapsed.TotalMilliseconds;
			secondsThisFrame = (float)elapsed.TotalSeconds;
		}

		/// <summary>
		/// True on the frame where totalMilis crosses a multiple of n.
		/// </summary>
		public bool everyNthMili(int n)
		{
			return totalMilis / n != previousTotalMilis[frameKind] / n;
		}
	}
}
