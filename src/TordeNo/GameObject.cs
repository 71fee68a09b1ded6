/*
 * The base class for level objects, serialized through the listed XmlInclude subtypes. Each
 * construction takes the next objectID from a static counter. Subclasses override getPosition to
 * add height offsets and getSourceSpriteRectangle for their sprite.
 */
using System;
using Snippets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace TordeNo
{
	[XmlInclude(typeof(DoorObject))]
	[XmlInclude(typeof(MoneyObject))]
	[XmlInclude(typeof(GenericPowerup))]
	[XmlInclude(typeof(IngameThing))]
	[XmlInclude(typeof(Arrow))]
	public class GameObject : IngameThing {
		public float scale = 1.0f;
		public GameObjectEnum type;
		public bool visible;
		
		// Static object sprites
		protected Rectangle staticItemSpriteRectangle;
		
		// Object unicity (for recolorings)
		public int objectID;
		/// <summary>
		/// Static and shared by every instance; nothing shown resets it.
		/// </summary>
		public static int nextObjectID = 0;
		
		public GameObject () {
			objectID = nextObjectID++;
		}
		
		public virtual Rectangle getSourceSpriteRectangle() {
			return staticItemSpriteRectangle;
		}

		public virtual Vector3 getPosition() {
			return position.getVector3();
		}
		
		public void setStaticSpriteRectangle(Rectangle rect) {
			staticItemSpriteRectangle = rect;
			// This makes scale * width equal 256, so sprites keep one size whatever their pixel
			// width: 64 px gives scale 4.
			scale = 256.0f / staticItemSpriteRectangle.Width;
		}
		
		public virtual void update(TordeNoTime kgt) {}
	}
}
