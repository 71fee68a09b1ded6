/*
 * Power-ups: pink coconut, infinite pink coconut and freeze. pick sets the shared power-up timer
 * and type, and returns true when the item should disappear. The infinite kind returns false, so
 * it stays and only refreshes the timer; score and power-up count apply on its first pick only.
 * getPosition makes the item bob and forces its scale to 2.
 */
using System;
using Snippets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace TordeNo
{
	[XmlInclude(typeof(GameObject))]
	public class GenericPowerup : GameObject, IPickable {
		public bool infinite;	// Only for pink coconuts
		private bool alreadyPicked = false;

		public bool pick(IngameLiveThing picker) {
			switch( type ) {
				case GameObjectEnum.PinkCoconut:
					g.game.incrementEatenPowerups();
					
					g.partida.powerUpTimeLeft = 15f;
					g.partida.powerUpType = type;

					Sound.playSfx(Sound.pickPowerup);
					g.interPartida.score += 25;
					break;
				case GameObjectEnum.InfinitePinkCoconut:
					if( !alreadyPicked ) {
						g.game.incrementEatenPowerups();
						g.interPartida.score += 25;
					}
					
					// The sound plays only when no power-up was running, so standing on it stays
					// silent.
					if( g.partida.powerUpTimeLeft <= 0 ) {
						Sound.playSfx(Sound.pickPowerup);
					}
					g.partida.powerUpTimeLeft = GTools.getDiffVal(15f,-5);
					g.partida.powerUpType = type;

					alreadyPicked = true;
					
					return false;
				case GameObjectEnum.Freeze:
					g.game.incrementEatenPowerups();
					g.partida.powerUpTimeLeft = GTools.getDiffVal(15f,-5);
					g.partida.powerUpType = type;
					
					Sound.playSfx(Sound.pickFreeze);
					g.interPartida.score += 25;
					break;
			}
			// Types not listed here are consumed with no effect.
			return true;
		}

		public override Vector3 getPosition() {
			scale = 2.0f;
			// It bobs 0.2 to 0.8 above the floor, with a cosine period of 2π·300 ms (about 1.9 s).
			float auxY = 0.5f + (float)(Math.Cos(g.tordeNoTime.totalMilis/300.0f))*0.3f;
			auxY += FloorManager.getHeightAt(position.getVector2());
			return position.getVector3() + new Vector3(0, auxY, 0);
		}

		public void update() {}
	}
}
