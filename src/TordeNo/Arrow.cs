/*
 * Arrow is a pickup that forces the player's direction. Walking into it head-on, against its
 * direction, only turns the player and stamps the time. Any other contact, once 500 ms have passed
 * since that stamp, collects it like a coconut: it scores 10, counts toward the level's coconut
 * total and also turns the player.
 */
using Snippets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace TordeNo {
	//-----------------------------------Arrow class-------------------------
	[XmlInclude(typeof(GameObject))]
	public class Arrow: GameObject, IPickable, ILameBillboard{
		[XmlIgnore()]
		public DorrarenModel model3D;
		
		/// <summary>
		/// The direction the player is forced into. Its inverse is the approach direction that only
		/// redirects and does not collect.
		/// </summary>
		public Direction4Ways directionChange;
		private int lastChangeTime = 0;

		/// <summary>
		/// Returns true only when the arrow is consumed; false leaves it on the map. Example:
		/// turned at 1000 ms and touched again at 1300 ms gives 1300-1500 = -200, so nothing is
		/// picked.
		/// </summary>
		public bool pick(IngameLiveThing picker) {
			if( g.player.direction == GTools.getInverseDirection(directionChange) ) {
				lastChangeTime = g.tordeNoTime.totalMilis;
				g.player.forceDirectionUntilNextBoundary(directionChange);
				return false;
			}
			// The difference is compared with zero, not the two times with each other, so the
			// comparison still works when the millisecond counter wraps.
			if( (g.tordeNoTime.totalMilis - (lastChangeTime+500) ) < 0 )
				return false;
			Sound.playSfx(Sound.coin);
			FlyingCoconutManager.addCoconut(this);
			g.game.incrementEatenCoconuts();
			g.player.forceDirectionUntilNextBoundary(directionChange);
			g.interPartida.score += 10;
			return true;
		}
		
		public override Vector3 getPosition ()
		{
			// The arrow sits 0.2 units above the floor height at its spot.
			float auxY = 0.2f;
			auxY += FloorManager.getHeightAt(position.getVector2());
			
			return position.getVector3() + new Vector3(0, auxY, 0);
		}

		/// <summary>
		/// Does nothing for effects other than AlphaTestEffect; otherwise it applies the supplied
		/// world matrix with the global camera view and projection.
		/// </summary>
		void alphaTestShaderCallback_DontCallDirectly(Microsoft.Xna.Framework.Graphics.Effect effect, Snippets.DorrarenModel model, string meshName, ref Microsoft.Xna.Framework.Matrix world) {
			AlphaTestEffect ate = effect as AlphaTestEffect;
			if( ate == null ) return;
			getPosition();
			
			ate.World = world;
			ate.View = g.cameraViewMatrix;
			ate.Projection = g.cameraProjectionMatrix;
		}
	}

	//---------------------------------/Arrow class-------------------------
}
