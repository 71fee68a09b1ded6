/*
 * Tracks lifetime counters and level unlocking through a single linear index, the world times
 * NumLevelsPerWorld plus the level, and stores only the highest beaten index.
 */
namespace TordeNo
{
	public class GameProgress
	{
		public int eatenCoconuts = 0;
		public int eatenEnemies = 0;
		public int eatenPowerups = 0;
		public int bestArcadeScore = 0;

		public float[] trophyProgress = new float[g.MaxTrophies];

		public int beatenLevels = -1;

		public bool isLevelLocked(int nWorld, int nLevel)
		{
			int n = nWorld * g.NumLevelsPerWorld + nLevel;
			
			// With beatenLevels at -1, only index 0 is open; world 1 level 2 (index 12) opens once
			// index 11 is beaten.
			if(n > beatenLevels + 1)
				return true;
			
			return false;
		}

		//returns true when level beaten for the first time
		public bool levelBeated(int nWorld, int nLevel)
		{
			int n = nWorld * g.NumLevelsPerWorld + nLevel;
			
			if(beatenLevels < n)
			{
				beatenLevels = n;
				return true;
			}
			
			return false;
		}
	}
}
