/*
 * Plays background music through MediaPlayer and sound effects from loaded SoundEffects, both
 * scaled by their config setting times 0.334. The music code does nothing unless the game has
 * media player control, and its playback and volume errors are swallowed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Snippets;
using System;

namespace TordeNo
{
	class Music
	{
		static string [] songList = {"music/Jaunty"};
		public static void loadSong(int nSong)
		{
			if (!Tools.gameHasMediaPlayerControl()) return;
			// -1 picks a random song. The song reloads only when the index changes, and a failed
			// load returns before currentSong is set, so the next call retries.
			if (nSong == -1)
				nSong = cpp.randBetween(0, songList.Length);

			try {
				if (currentSong != nSong) {
					stopSong();
					g.currentSong = Tools.safeLoadSong(songList[nSong]);
				}
			}
			catch {
				return;
			}

			changeSongVolume();
			currentSong = nSong;
		}

		public static void stopSong()
		{
			try
			{ 
				MediaPlayer.Stop(); 
			}
			catch { }
		}

		static void playCurrentSong(bool noStop = false)
		{
			if (!Tools.gameHasMediaPlayerControl()) return;
			// Callers passing noStop skip the music-off check.
			if (!noStop && g.cfg.musicSetting <= 0)
			{
				stopSong();
				return;
			}
			try
			{
				TimeSpan ts = MediaPlayer.PlayPosition;	
				// Playback starts only when the position's seconds and milliseconds are both zero,
				// and it then loops.
				if (ts.Milliseconds == 0 && ts.Seconds == 0)
				{
					MediaPlayer.Play(g.currentSong);
					MediaPlayer.IsRepeating = true;
				}
			} catch(Exception ex){ cpp.unused (ex); }
		}

		static float musicVolume = 0.75f;
		static int currentSong = -1;

		public static void changeSongVolume(bool volumeToZero = false)
		{
			try
			{
				// E.g. a musicSetting of 3 gives 0.75 × 3 × 0.334 ≈ 0.75; volumeToZero still goes
				// on to playCurrentSong.
				float vol = musicVolume * g.cfg.musicSetting * 0.334f;
				vol = Tools.clampF(vol, 0.0f, 1.0f);
				if (volumeToZero)
					vol = 0f;
				MediaPlayer.Volume = vol;
				playCurrentSong(true);
			} 
			catch { }
		}
	}

	static class Sound
	{
		public static SoundEffect coin,
		clickNebulus,
		accept,
		back,
		pickCoconut,
		pickFreeze,
		pickPowerup,
		chomp,
		bigChomp,
		dead,
		orc,
		cow, cat, pig, rooster;

		static SoundEffect safeLoadSound(string fn)
		{
			return Tools.safeLoadSoundEffect(fn);
		}

		public static void loadSounds()
		{
			coin = safeLoadSound("sfx/pickItem");    
			clickNebulus = safeLoadSound("sfx/click_nebulus");
			cow = safeLoadSound("sfx/cow");
			cat = safeLoadSound("sfx/cat");
			pig = safeLoadSound("sfx/pig");
			rooster = safeLoadSound("sfx/rooster");
			pickCoconut = safeLoadSound("sfx/pick1");
			pickFreeze = safeLoadSound("sfx/freeze");
			pickPowerup = safeLoadSound("sfx/powerup");
			chomp = safeLoadSound("sfx/chomp");
			bigChomp = safeLoadSound("sfx/menjarPoma");
			dead = safeLoadSound("sfx/dead");
			orc = safeLoadSound("sfx/orc");
	
			// accept reuses the pickCoconut instance.
			accept = pickCoconut;
			back = safeLoadSound("sfx/pick2");    
		}

		public static void playSfx(SoundEffect effect)
		{
			if (effect == null)
				return;
			// A soundSetting of 3 gives 1.002, clamped to 1; null effects are skipped.
			float vol = 0.334f * g.cfg.soundSetting;
			vol = Tools.clampF(vol, 0.0f, 1.0f);
			try { effect.Play(vol, 0, 0); } catch { }
			return;
		}


		public static void playSfx(SoundEffect effect, float volumeModifier)
		{
			if (effect == null)
				return;
			// volumeModifier scales the volume before the clamp.
			float vol = 0.334f * g.cfg.soundSetting * volumeModifier;
			vol = Tools.clampF(vol, 0.0f, 1.0f);
			try { effect.Play(vol, 0, 0); } catch { }
			return;
		}

		public static void stopAllIngameSounds()
		{
		}

		public static void initSound()
		{
		}

		public static void updateAudio(TordeNoTime gt)
		{
		}
	}
    
}
