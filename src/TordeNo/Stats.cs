/*
 * Play-time counters that GameStorage persists as the stats property of the common data file.
 */
namespace TordeNo
{
	public class Stats
	{
		public int minutesPlayed = 0;
		public int lastSentMinutesPlayed;
		public int offlineGamesPlayed;
	}
}
