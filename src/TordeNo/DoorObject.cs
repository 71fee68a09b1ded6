/*
 * A door that blocks every moving thing, and blocks the player until enough coconuts have been
 * eaten. update swings it open while the player is close and the door is passable, and closes it
 * when the player moves away. A new animation starts only after the current one ends. draw3DModel
 * keeps the door on the floor and renders it stretched 1.5x vertically, turned to renderDirection.
 */
using Snippets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace TordeNo
{
	[XmlInclude(typeof(GameObject))]
	public class DoorObject: GameObject, IModel3DObject, IBlocker, IUpdatable {
		[XmlIgnore]
		public DorrarenModel model3D;
		[XmlIgnore]
		public DorrarenAnimationPlayer anim;
		
		public Direction4Ways renderDirection;
		
		public int nCoconuts;	// Negative -> Do not consider
		
		/// <summary>
		/// Example: with nCoconuts 20, eating 12 blocks the player and eating 20 lets them through.
		/// A negative count never blocks the player.
		/// </summary>
		public bool canBlock(IngameLiveThing thing) {
			if( thing == g.player ) {
				if( nCoconuts >= 0 && g.partida.eatenCoconuts < nCoconuts ) return true;
				return false;
			}
			return true;
		}

		public void update() {
			if( !canBlock(g.player) ) {
				// Manhattan distance below 3 counts as near, e.g. 1 cell across and 1 along gives
				// 2.
				if( position.getManhattanDistanceTo(g.player.position) < 3 ) {
					if( anim.endedAnimation() && !anim.isType(Anim.OpenDoor) )
						anim.setAnimation(Anim.OpenDoor);
				} else {
					if( anim.endedAnimation() && !anim.isType(Anim.CloseDoor) )
						anim.setAnimation(Anim.CloseDoor);
				}				
			}
		}

		public bool draw3DModel() {
			if(model3D == null) return false;

			float angle = -g.tordeNoTime.totalMilis/1000.0f;
			position.Y = FloorManager.getHeightAt(position.getVector2());
			
			anim.update(g.tordeNoTime.secondsThisFrame);
			// Scale comes first, then rotation and translation, so the stretch stays along the
			// door's own vertical axis.
			anim.render( g.GraphicsDevice, ref g.cameraProjectionMatrix, ref g.cameraViewMatrix, world: Matrix.CreateScale(1,1.5f,1) * Matrix.CreateRotationY(GTools.directionToRotation(renderDirection)) * Matrix.CreateTranslation(position.getVector3()) );
			
			return true;
		}
	}
}
