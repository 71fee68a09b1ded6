/*
 * A plain field holder for per-play state such as power-up timing and difficulty; GameStorage
 * writes it into the tombstone and reads it back.
 */
namespace TordeNo
{
	public class Partida
	{
		public int eatenCoconuts;
		public float speedMultiplier;
		public int maxChasingEnemies;
		public bool endLevel;
		public IngameMenuStatus ingameMenuStatus;
		public float powerUpTimeLeft;
		public GameObjectEnum powerUpType;
		public int enemiesInARow;
		public float timeSinceLiveStart;
		public float dificultat;
	}
}
