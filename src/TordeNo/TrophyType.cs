/*
 * Lists trophy kinds; None is -1, so BeatWorld1 is 0, and tiers cover worlds beaten, enemies
 * eaten, eating streaks, arcade levels, coconuts and powerups.
 */
namespace TordeNo
{
        public enum TrophyType { None=-1, BeatWorld1, BeatWorld2,BeatWorld3,BeatWorld4,BeatWorld5, EatEnemies10,EatEnemies100,EatEnemies1000,EatEnemiesRow3,EatEnemiesRow5,EatEnemiesRow7, BeatArcadeLevels5,
            BeatArcadeLevels10,BeatArcadeLevels20,BeatArcadeLevels40,
        
            EatCoconuts1K,
            EatCoconuts10K,

            EatCoconuts50K,

            EatPowerups5,
            EatPowerups25,
            EatPowerups125,
            EatPowerups625}


}
