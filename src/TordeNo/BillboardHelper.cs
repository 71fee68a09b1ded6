/*
 * Batches textured quads cut from one shared sprite texture through a single AlphaTestEffect.
 * initialize must run before use; loadLevel calls it each level, which rebuilds the effect and the
 * batch. Quads are added between begin and end, which use the global camera matrices. draw faces
 * each quad toward the camera using the inverted view's axes, while drawLameBillboard uses fixed
 * world axes so the quad lies flat.
 */
using Snippets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TordeNo {
	public static class BillboardHelper {
		static QuadBatchAlpha batch = null;
		/// <summary>
		/// Reciprocals let pixel coordinates become UVs by multiplication: on a 1024-wide texture,
		/// x = 512 maps to u = 0.5.
		/// </summary>
		static float iTexWidth;	// 1/tex.Width
		static float iTexHeight;
		static Texture2D tex;
		static AlphaTestEffect effect;

		public static void initialize() {
			tex = IngameGfx.tex;
			effect = new AlphaTestEffect(g.GraphicsDevice);
			effect.Texture = tex;
			iTexWidth = 1f / tex.Width;
			iTexHeight = 1f / tex.Height;
			batch = new QuadBatchAlpha(g.GraphicsDevice, effect, 0x400);
		}
		public static void begin() {
			batch.begin(g.GraphicsDevice, ref g.cameraProjectionMatrix, ref g.cameraViewMatrix, Matrix.Identity);
		}
		public static void end() {
			batch.end(g.GraphicsDevice);
		}

		/// <summary>
		/// World size is scale * pixels / 512. With the scale set by
		/// GameObject.setStaticSpriteRectangle, scale * width is 256, so the quad is 0.5 units
		/// wide. Needs g.invertedCameraMatrix from the current frame.
		/// </summary>
		public static void draw(Vector3 position, Rectangle srcRect, float scale) {
			int w=srcRect.Width, h=srcRect.Height, sx=srcRect.X, sy=srcRect.Y;
			
			Vector3 p = position, right=g.invertedCameraMatrix.Right;
			Vector3 up=g.invertedCameraMatrix.Up;
			Vector3 s = right * scale*(w) / 512.0f;
			Vector3 s2 = up * scale*(h) / 512.0f;
			Color c = Color.White;
			// UV corners of the source rectangle: luv is bottom-left, ruv bottom-right, llv
			// top-right and rlv top-left in texture space.
			Vector2 luv = new Vector2(sx*iTexWidth, (sy+h)*iTexHeight);
			Vector2 ruv = new Vector2((sx+w)*iTexWidth, (sy+h)*iTexHeight);
			Vector2 llv = new Vector2((sx + w)*iTexWidth, sy*iTexHeight);
			Vector2 rlv = new Vector2(sx*iTexWidth, sy*iTexHeight);

			// Vertices go right-bottom, left-bottom, left-top, right-top, each paired with the
			// matching source-rectangle corner.
			batch.addVertex( p+s*0.5f-s2*0.5f,ruv,c);
			batch.addVertex( p-s*0.5f-s2*0.5f,luv,c);
			batch.addVertex( p-s*0.5f+s2*0.5f,rlv,c);
			batch.addVertex( p+s*0.5f+s2*0.5f,llv,c);
		}

		public static void drawLameBillboard(Vector3 position, Rectangle srcRect, float scale) {
			int w=srcRect.Width, h=srcRect.Height, sx=srcRect.X, sy=srcRect.Y;
			
			// Right and Forward span the XZ plane, so the quad lies on the ground, and position.Y
			// alone sets its height.
			Vector3 p = position, right=Vector3.Right, up=Vector3.Forward;
			Vector3 s = right * scale*(w) / 512.0f;
			Vector3 s2 = up * scale*(h) / 512.0f;
			Color c = Color.White;
			Vector2 luv = new Vector2(sx*iTexWidth, (sy+h)*iTexHeight);
			Vector2 ruv = new Vector2((sx+w)*iTexWidth, (sy+h)*iTexHeight);
			Vector2 llv = new Vector2((sx + w)*iTexWidth, sy*iTexHeight);
			Vector2 rlv = new Vector2(sx*iTexWidth, sy*iTexHeight);

			batch.addVertex( p+s*0.5f-s2*0.5f,ruv,c);
			batch.addVertex( p-s*0.5f-s2*0.5f,luv,c);
			batch.addVertex( p-s*0.5f+s2*0.5f,rlv,c);
			batch.addVertex( p+s*0.5f+s2*0.5f,llv,c);
		}
	}
}
