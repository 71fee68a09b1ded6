/*
 * A plain field holder that GameStorage writes into the tombstone and reads back from it.
 */
using System.Collections.Generic;

namespace TordeNo
{
	public class InterPartida
	{
		public PartidaType type;
		
		public int lives;
		public int nextLife;
		
		public List<int> levelsPlayed;
		public int nContinues;
		
		public int score;
	}
}
