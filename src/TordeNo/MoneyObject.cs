/*
 * A plain coconut. Picking it plays a chomp at half volume, launches a flying coconut, counts
 * toward the level's coconut total, and adds 5 points unless noScore is set. It floats 0.5 above
 * the floor; when it has a model, the model spins about Y at one radian per second.
 */
using Snippets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace TordeNo {
	public class MoneyObject : GameObject, IPickable, IModel3DObject {
		public int moneyPlus = 1;			// For integration
		[XmlIgnore()]
		public Model model3D;
		public bool noScore;
		
		public bool pick(IngameLiveThing picker) {
			Sound.playSfx(Sound.bigChomp, 0.5f);
			FlyingCoconutManager.addCoconut(this);
			g.game.incrementEatenCoconuts();
			if( !noScore ) {
				g.interPartida.score += 5;
			}
			return true;
		}
		public override Vector3 getPosition ()
		{
			float auxY = 0.5f;
			auxY += FloorManager.getHeightAt(position.getVector2());
			return position.getVector3() + new Vector3(0, auxY, 0);
		}

		public bool draw3DModel() {
			if(model3D == null) return false;

			float angle = -g.tordeNoTime.totalMilis/1000.0f;
			// Y is snapped to the floor height before each draw.
			position.Y = FloorManager.getHeightAt(position.getVector2());
			Render.debugDrawModel(model3D, position.getVector3(), Matrix.CreateRotationY(angle), Color.White, null);

			return true;
		}
	}
}
