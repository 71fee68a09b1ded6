/*
 * Keeps the trophy catalogue and per-trophy progress, and queues popups for trophies as they
 * complete. initialize fills the static list of Trophy entries, each optionally naming a
 * prerequisite trophy; getAvailableTrophyList and getTrophyByType read that list, so they return
 * nothing until it has run. Progress lives in g.progress.trophyProgress, indexed by the trophy
 * type's integer value, as a fraction from 0 to 1 that only rises. The update methods turn
 * counters into one fraction per threshold and pass them to setProgress, which queues a
 * TrophyPopup when a trophy first reaches 1; renderPopup draws the queue's head once per call.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;

namespace TordeNo
{
	#region trophies

	/// <summary>
	/// Container class for a trophy.
	/// </summary>
	[DebuggerDisplay("{trophyType}")]
	class Trophy
	{
		public TrophyType trophyType;
		public string desc;

		/// <summary>
		/// The trophy type that allows access to this trophy.
		/// The desc is a verbose description of this trophy.
		/// </summary>
		public Trophy(TrophyType trophyType, string desc)
		{
			this.trophyType = trophyType;
			this.desc = desc;
		}

		/// <summary>
		/// The previous trophie which unlocks this one.
		/// i.e. 100 cow: unlockedByTrophyIndex = TrophyType.CowScore10K
		/// </summary>
		public TrophyType unlockedByTrophyIndex = TrophyType.None;
	}

	static class TrophyManager
	{
		/// <summary>
		/// Filled only by initialize; its order is the order getAvailableTrophyList returns.
		/// </summary>
		static List<Trophy> trophies = new List<Trophy>();

		/// <summary>
		/// Used as a queue: only index 0 is rendered, and it is removed once its render call
		/// returns false.
		/// </summary>
		static List<IngameGenericPopup> popupList = new List<IngameGenericPopup>();

		/// <summary>
		///  Sets the progress for the given trophytype if the new progress value is higher than the former progress.
		/// </summary>
		public static void setProgress(TrophyType tt, float percentage)
		{
			int i = (int)tt;

			// Types whose value falls outside the progress array are ignored.
			if (i < 0 || i >= g.progress.trophyProgress.Length)
			{
				return;
			}

			// Clamping makes any count past the threshold store exactly 1, e.g. 1500 coconuts give
			// 1.5 for the 1K trophy, stored as 1, so the equality test below holds.
			if (percentage > 1)
			{
				percentage = 1;
			}

			// Progress only rises, and a popup is queued on the call that first reaches 1: 999
			// coconuts store 0.999, 1000 store 1 and queue a popup, and 1001 clamp to 1, which is
			// not above the stored 1, so no duplicate popup follows.
			if (g.progress.trophyProgress[i] < percentage)
			{
				g.progress.trophyProgress[i] = percentage;

				if (percentage == 1)
				{
					popupList.Add(new TrophyPopup { type = (TrophyType) i});
				}
			}
		}

		/// <summary>
		/// Adds the popup to the popuplist controlled by the trophy manager.
		/// </summary>
		public static void addToPopupList(IngameGenericPopup popup) {
			popupList.Add(popup);
		}

		/// <summary>
		/// Gets the progress value for the given trophy type. If percentage == 0 the trophy is (so far) not unlocked.
		/// If percentage == 1 the trophy is currently unlocked.
		/// </summary>
		public static float getProgress(TrophyType tt)
		{
			if ((int)tt < 0 || (int)tt >= g.progress.trophyProgress.Length)
			{
				return 0;
			}

			return g.progress.trophyProgress[(int)tt];
		}


		public static List<Trophy> getAvailableTrophyList()
		{
			int i;
			List<Trophy> ret = new List<Trophy>();

			for (i = 0 ; i < trophies.Count ; ++i)
			{
				// A trophy is listed when it has no prerequisite or the prerequisite is complete.
				// Right after initialize only the first trophy of each of the six chains appears;
				// completing BeatWorld1 adds BeatWorld2 while BeatWorld1 stays listed.
				if (trophies[i].unlockedByTrophyIndex == TrophyType.None || getProgress(trophies[i].unlockedByTrophyIndex) >= 1)
				{
					ret.Add(trophies[i]);
				}                
			}
			return ret;
		}

		public static Trophy getTrophyByType(TrophyType tt)
		{
			// Linear search returning the first match, or null when no entry has that type or
			// initialize has not run.
			for (int i = 0; i < trophies.Count; ++i)
			{
				if (trophies[i].trophyType == tt)
				{
					return trophies[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Initializes the static trophylist.
		/// </summary>
		public static void initialize()
		{
			// Clearing first keeps repeated calls from duplicating entries.
			trophies.Clear();
			// general world completions (5 trophies)
			trophies.Add(new Trophy(TrophyType.BeatWorld1, "Beat world 1"));
			trophies.Add(new Trophy(TrophyType.BeatWorld2, "Beat world 2") { unlockedByTrophyIndex = TrophyType.BeatWorld1 });
			trophies.Add(new Trophy(TrophyType.BeatWorld3, "Beat world 3") { unlockedByTrophyIndex = TrophyType.BeatWorld2 });
			trophies.Add(new Trophy(TrophyType.BeatWorld4, "Beat world 4") { unlockedByTrophyIndex = TrophyType.BeatWorld3 });
			trophies.Add(new Trophy(TrophyType.BeatWorld5, "Beat world 5") { unlockedByTrophyIndex = TrophyType.BeatWorld4 });
			
			// enemies eaten (3 trophies)
			trophies.Add(new Trophy(TrophyType.EatEnemies10, "Eat 10\nenemies"));
			trophies.Add(new Trophy(TrophyType.EatEnemies100, "Eat 100\nenemies") { unlockedByTrophyIndex = TrophyType.EatEnemies10 });
			trophies.Add(new Trophy(TrophyType.EatEnemies1000, "Eat 1,000\nenemies") { unlockedByTrophyIndex = TrophyType.EatEnemies100 });
			
			// enemies in a row (3 trophies)
			trophies.Add(new Trophy(TrophyType.EatEnemiesRow3, "Eat 3 enemies\nin a row"));
			trophies.Add(new Trophy(TrophyType.EatEnemiesRow5, "Eat 5 enemies\nin a row") { unlockedByTrophyIndex = TrophyType.EatEnemiesRow3 });
			trophies.Add(new Trophy(TrophyType.EatEnemiesRow7, "Eat 7 enemies\nin a row") { unlockedByTrophyIndex = TrophyType.EatEnemiesRow5 });
			
			// arcade levels played (4 trophies)
			trophies.Add(new Trophy(TrophyType.BeatArcadeLevels5, "Beat 5 levels\nin arcade mode"));
			trophies.Add(new Trophy(TrophyType.BeatArcadeLevels10, "Beat 10 levels\nin arcade mode") { unlockedByTrophyIndex = TrophyType.BeatArcadeLevels5 });
			trophies.Add(new Trophy(TrophyType.BeatArcadeLevels20, "Beat 20 levels\nin arcade mode") { unlockedByTrophyIndex = TrophyType.BeatArcadeLevels10 });
			trophies.Add(new Trophy(TrophyType.BeatArcadeLevels40, "Beat 40 levels\nin arcade mode") { unlockedByTrophyIndex = TrophyType.BeatArcadeLevels20 });
			
			// coconuts eaten (3 trophies)
			trophies.Add(new Trophy(TrophyType.EatCoconuts1K, "Eat 1,000\ncoconuts"));
			trophies.Add(new Trophy(TrophyType.EatCoconuts10K, "Eat 10,000\ncoconuts") { unlockedByTrophyIndex = TrophyType.EatCoconuts1K });
			trophies.Add(new Trophy(TrophyType.EatCoconuts50K, "Eat 50,000\ncoconuts") { unlockedByTrophyIndex = TrophyType.EatCoconuts10K });
			
			// powerups eaten (4 trophies)
			trophies.Add(new Trophy(TrophyType.EatPowerups5, "Eat 5\npowerups"));
			trophies.Add(new Trophy(TrophyType.EatPowerups25, "Eat 25\npowerups") { unlockedByTrophyIndex = TrophyType.EatPowerups5 });
			trophies.Add(new Trophy(TrophyType.EatPowerups125, "Eat 125\npowerups") { unlockedByTrophyIndex = TrophyType.EatPowerups25 });
			trophies.Add(new Trophy(TrophyType.EatPowerups625, "Eat 625\npowerups") { unlockedByTrophyIndex = TrophyType.EatPowerups125 });
		}

		#region renderpopup
		public static void renderPopup()
		{
			if (popupList.Count == 0)
			{
				return;
			}

			GTools.beginGuiSpriteBatch();

			// One frame of the oldest popup per call; it stays queued over many calls until its
			// render returns false.
			if (!popupList[0].render())
			{
				popupList.RemoveAt(0);
			}

			g.guiSpriteBatch.End();
		}
		#endregion


		#region update progress
		public static void updateEatCoconutProgress(bool eaten)
		{
			if (eaten)
			{
				g.progress.eatenCoconuts++;
			}

			// Each trophy gets the count over its own threshold: 25,000 coconuts give 1 for 1K and
			// 10K and 0.5 for 50K. With eaten false the count is unchanged but still re-evaluated.
			setProgress(TrophyType.EatCoconuts1K, g.progress.eatenCoconuts / 1000f);
			setProgress(TrophyType.EatCoconuts10K, g.progress.eatenCoconuts / 10000f);
			setProgress(TrophyType.EatCoconuts50K, g.progress.eatenCoconuts / 50000f);
		}

		public static void updateEatPowerupProgress(bool eaten)
		{
			if (eaten)
			{
				g.progress.eatenPowerups ++;                
			}
			// 30 power-ups give 1, 1, 0.24 and 0.048 for the four thresholds.
			setProgress(TrophyType.EatPowerups5, g.progress.eatenPowerups / 5f);
			setProgress(TrophyType.EatPowerups25, g.progress.eatenPowerups / 25f);
			setProgress(TrophyType.EatPowerups125, g.progress.eatenPowerups / 125f);
			setProgress(TrophyType.EatPowerups625, g.progress.eatenPowerups / 625f);
		}

		public static void updateEatEnemyProgress(bool enemyEaten)
		{
			if (enemyEaten)
			{
				g.progress.eatenEnemies++;
			}
			
			setProgress(TrophyType.EatEnemies10, g.progress.eatenEnemies / 10f);
			setProgress(TrophyType.EatEnemies100, g.progress.eatenEnemies / 100f);
			setProgress(TrophyType.EatEnemies1000, g.progress.eatenEnemies / 1000f);
		}

		public static void updateInARowProgress()
		{
			// The counter rises by one each call and is not reset here; a run of 5 gives 1 for
			// three and five and about 0.71 for seven.
			g.partida.enemiesInARow++;
			setProgress(TrophyType.EatEnemiesRow3, g.partida.enemiesInARow / 3f);
			setProgress(TrophyType.EatEnemiesRow5, g.partida.enemiesInARow / 5f);
			setProgress(TrophyType.EatEnemiesRow7, g.partida.enemiesInARow / 7f);
		}

		public static void updateArcadeLevelsPlayed(int nLevs)
		{
			// nLevs is the level count to test, not an increment: 15 gives 1, 1, 0.75 and 0.375.
			setProgress(TrophyType.BeatArcadeLevels5, nLevs / 5f);
			setProgress(TrophyType.BeatArcadeLevels10, nLevs / 10f);
			setProgress(TrophyType.BeatArcadeLevels20, nLevs / 20f);
			setProgress(TrophyType.BeatArcadeLevels40, nLevs / 40f);
		}
		#endregion
	}
	 #endregion
}
