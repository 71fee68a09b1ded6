/*
 * Draws the in-game 3D scene and the on-screen tap arrows. initialize must run first: it builds
 * the shadow quad batch and the floor renderer and fetches the nine cube nodes box0 to box8. It
 * then calls StaticLevelCreation.createLevelGeometry, which places those nodes per wall cell using
 * getTileType. Each frame renderLevel3D goes to realRender, which opens the GUI sprite batch and
 * the 3D line drawer and sets the light direction that debugDrawModel reads. It then draws walls,
 * floor, shadows, player, particles, objects and enemies, most of them switchable by remote
 * console flags, and closes both batches.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;

namespace TordeNo
{
	static class Render
	{
		/// <summary>
		/// Normalized (-1, 1, 1), reset by realRender each frame; debugDrawModel reads it, so it is
		/// the zero vector until the first realRender.
		/// </summary>
		static Vector3 directionalLightDirection;
		static QuadBatch shadowBatch;
		static BasicEffect shadowEffect;
		public static int numSBMeshesRendered;
		public static int totalSBMeshes = 0;

		public static DorrarenNode[] cubeNodes;

		/// <summary>
		/// Normalized texture coordinates of the shadow33 corners, in the same order in which
		/// renderShadow emits its corners p0 to p3.
		/// </summary>
		static Vector2 shadowUV0;
		static Vector2 shadowUV1;
		static Vector2 shadowUV2;
		static Vector2 shadowUV3;

		public static void initialize()
		{
			initializeShadowBatch();
			FloorRender.initialize();

			cubeNodes = new DorrarenNode[9];
					
			for (int i = 0; i < 9; i++) {
				cubeNodes[i] = g.model.cubs.getNodeByName("box" + i);
			}

			StaticLevelCreation.createLevelGeometry();
		}

		/// <summary>
		/// Every mesh effect must be a BasicEffect, which the foreach casts to. The effects are
		/// changed in place, so a replacementTexture stays on them for later draws that pass null.
		/// </summary>
		public static void debugDrawModel(
			Model model,
			Vector3 pos,
			Matrix rotationMatrix,
			Color diffuseColor, 
			Texture2D replacementTexture = null,
			Vector3? emissive = null
		)
		{
			if (model == null)
				return;
			
			Matrix transformMat = Matrix.Identity * rotationMatrix *
				Matrix.CreateTranslation(pos);

			// The shared 64-entry transforms array must hold at least one entry per bone of the
			// model.
			model.CopyAbsoluteBoneTransformsTo(transforms);
			foreach (ModelMesh mesh in model.Meshes) {
				foreach (BasicEffect basicEffect in mesh.Effects) {
					basicEffect.EnableDefaultLighting();
			
					basicEffect.AmbientLightColor = diffuseColor.ToVector3();
					basicEffect.DirectionalLight0.Enabled = true;
					basicEffect.DirectionalLight1.Enabled = false;
					basicEffect.DirectionalLight2.Enabled = false;
					basicEffect.DirectionalLight0.Direction = directionalLightDirection;
					basicEffect.DirectionalLight0.DiffuseColor = Color.White.ToVector3();
					basicEffect.Alpha = 1;
					basicEffect.DiffuseColor = new Vector3(0.6f);
					if (emissive.HasValue) {
						basicEffect.EmissiveColor = emissive.Value;
					}
					else {
						basicEffect.EmissiveColor = new Vector3(0.0f, 0.0f, 0.0f);
					}
					basicEffect.View = g.cameraViewMatrix;
					basicEffect.Projection = g.cameraProjectionMatrix;
					basicEffect.World = transforms[mesh.ParentBone.Index] * transformMat;
					if (replacementTexture != null)
						basicEffect.Texture = replacementTexture;
				}
				mesh.Draw();
			}
		}

		public static void drawArrows(bool inMenu = false)
		{
			int size = 80;
			Rectangle r = IngameGfx.arrow;
			Texture2D tex = IngameGfx.tex;
			// Rotation origin for the up and down arrows, so their destination rectangles are
			// placed by center, unlike the side arrows.
			Vector2 orig = new Vector2(r.Width / 2, r.Height / 2);

			if (g.cfg.controlMethod != ControlMethod.Tap)
				return;

			if (g.currentWorld != 0)
				return;
	
			int alpha;
			if (g.currentLevel == 0)
				alpha = 255;
			else if (g.currentLevel < 3)
				alpha = 128;
			else
				alpha = 32;
			Color c = new Color(255, 255, 255, alpha);

			Vector2 upLeft, downRight;
			upLeft.X = 0;
			upLeft.Y = 80;

			downRight.X = 480;
			downRight.Y = 580;

			if (inMenu)
			{
				downRight.Y = g.guiHeight - 10 - upLeft.Y;
			}

			// downRight.Y acts as the area height here: with defaults 80 + 290 - 40 = 330, which
			// centers the side arrows.
			int sideY = (int)(upLeft.Y + downRight.Y / 2 - size / 2);

			//derecha
			g.spriteBatch.Draw(
				tex, new Rectangle(g.guiWidth - size, sideY, size, size), 
				r, c
			);

			//izq
			g.spriteBatch.Draw(
				tex, new Rectangle(0, sideY, size, size), 
				r, c, 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0
			);

			// With defaults y0 = 80 + 20 + 40 = 140 and y1 = 80 + 580 - 40 - 20 = 600.
			int y0 = (int)(upLeft.Y + 20 + size / 2);
			int y1 = (int)(upLeft.Y + downRight.Y - size / 2 - 20);

			//up
			g.spriteBatch.Draw(
				tex, new Rectangle(g.guiWidth / 2, y0, size, size), 
				r, c, -MathHelper.PiOver2, orig, 
				SpriteEffects.None, 0
			);					
			//down
			g.spriteBatch.Draw(
				tex, new Rectangle(g.guiWidth / 2, y1, size, size), 
				r, c, MathHelper.PiOver2, orig, 
				SpriteEffects.None, 0
			);		
		}
			

		/// <summary>
		/// Returns 2 when only the up and left neighbours have a wallIndex at least this cell's, 8
		/// for down and left, 0 for up and right, 6 for down and right, and 4 otherwise. Right is i
		/// + 1 and up is j + 1, and missing neighbours count as lower. The cell at (i, j) must
		/// exist, since its wallIndex is read unchecked.
		/// </summary>
		public static int getTileType(int i, int j)
		{
			bool up = false, down = false, left = false, right = false;
			Cell cell = null;
			int level = g.level.getCellAt(i, j).wallIndex;


			cell = g.level.getCellAt(i + 1, j);
			if (cell != null && cell.wallIndex >= level)
				right = true;

			cell = g.level.getCellAt(i - 1, j);
			if (cell != null && cell.wallIndex >= level)
				left = true;

			cell = g.level.getCellAt(i, j + 1);
			if (cell != null && cell.wallIndex >= level)
				up = true;

			cell = g.level.getCellAt(i, j - 1);
			if (cell != null && cell.wallIndex >= level)
				down = true;

			if ((!down) && (up) && (left) & (!right))
				return 2;

			if ((down) && (!up) && (left) & (!right))
				return 8;

			if ((!down) && (up) && (!left) & (right))
				return 0;


			if ((down) && (!up) && (!left) & (right))
				return 6;
				
			if (right && left && !down && !up)
				return 4;
	
			if (!left && !right)
			{
				if (down && up)
					return 4;
			}

			return 4;
		}

		/// <summary>
		/// Sets up an effect that samples IngameGfx.tex with vertex colors and turns the shadow33
		/// pixel rectangle into 0..1 coordinates, e.g. X 64 and width 32 on a 1024-wide texture
		/// give u0 0.0625 and u1 0.09375.
		/// </summary>
		static void initializeShadowBatch()
		{
			shadowEffect = new BasicEffect(g.GraphicsDevice);
			shadowEffect.TextureEnabled = true;
			shadowEffect.Texture = IngameGfx.tex;
			shadowEffect.VertexColorEnabled = true;

			shadowBatch = new QuadBatch(g.GraphicsDevice, shadowEffect, 1024);

			Rectangle r = IngameGfx.shadow33;
			Texture2D tex = IngameGfx.tex;
			int u0 = r.X;
			int u1 = r.X + r.Width;
			int v0 = r.Y;
			int v1 = r.Y + r.Height;

			float tw = 1f / tex.Width;
			float th = 1f / tex.Height;

			shadowUV0 = new Vector2(u0 * tw, v0 * th);
			shadowUV1 = new Vector2(u1 * tw, v0 * th);
			shadowUV2 = new Vector2(u1 * tw, v1 * th);
			shadowUV3 = new Vector2(u0 * tw, v1 * th);
		}

		static Vector3 getShadowPoint(float x, float z)
		{
			// Lifted 0.05 above the floor height at (x, z), so the quad lies just above the ground
			// surface.
			float squish = 0.05f;
			float floorHeight = FloorManager.getHeightAt(x, z);
			return new Vector3(x, floorHeight + squish, z);
		}

		/// <summary>
		/// pos holds ground X and Z, and the quad spans radius on each side. Every corner takes the
		/// floor height at its own spot, so the shadow follows a sloped floor. A zero or negative
		/// radius or alpha adds nothing, and alpha goes into all four color channels, e.g. 0.5
		/// gives 127 each.
		/// </summary>
		static void renderShadow(Vector2 pos, float radius, float alpha, float heightDelta = 0f)
		{
			if (radius <= 0f)
				return;

			if (alpha <= 0f)
				return;

			Vector3 p0 = getShadowPoint(pos.X - 1 * radius, pos.Y - 1 * radius);
			p0.Y += heightDelta;
			Vector3 p1 = getShadowPoint(pos.X + 1 * radius, pos.Y - 1 * radius);
			p1.Y += heightDelta;
			Vector3 p2 = getShadowPoint(pos.X + 1 * radius, pos.Y + 1 * radius);
			p2.Y += heightDelta;
			Vector3 p3 = getShadowPoint(pos.X - 1 * radius, pos.Y + 1 * radius);
			p3.Y += heightDelta;

			int a = (int)(alpha * 255f);
			Color white = new Color(a, a, a, a);

			shadowBatch.addVertex(p0, shadowUV0, white);
			shadowBatch.addVertex(p1, shadowUV1, white);
			shadowBatch.addVertex(p2, shadowUV2, white);
			shadowBatch.addVertex(p3, shadowUV3, white);
		}

		static void renderShadows()
		{
			// All shadow quads go between this begin and the end below; the player's radius
			// shrinks with deadScale.
			shadowBatch.begin(g.GraphicsDevice, ref g.cameraProjectionMatrix, ref g.cameraViewMatrix);

			renderShadow(g.player.position.getVector2(), 0.5f * g.player.deadScale, 1, 0);

			float uAlpha, zOffset;
			foreach (GenericEnemy enemy in g.level.enemyList)
			{
				if (enemy != null)
				{
					uAlpha = 1;
					if (enemy is FSMTypeEnemy)
						uAlpha = (enemy as FSMTypeEnemy).genericGetAlpha();

					zOffset = 0;
					if (enemy is DragonEnemy)
						zOffset = 0.02f;
				
					renderShadow(enemy.position.getVector2(), 0.5f * enemy.deadScale, uAlpha, zOffset);
				}
			}

			foreach (GameObject gameObject in g.level.objectList) 
			{
				if (gameObject != null && gameObject.visible) 
				{
					// Only money and pink coconut objects cast shadows, of radius 0.15 and 0.25.
					if (gameObject is MoneyObject) {
						renderShadow(gameObject.position.getVector2(), 0.15f, 1, 0);
					} 
					else if (gameObject.type == GameObjectEnum.PinkCoconut) {
						renderShadow(gameObject.position.getVector2(), 0.25f, 1, 0);
					}
				}
			}

			shadowBatch.end();
		}

		public static void renderLevel3D()
		{
			{
				realRender();
			}
		}

		static void renderWalls()
		{
			// The counters are reset on each call; a block is drawn when its box touches the view
			// frustum, or always when the console disables the check.
			numSBMeshesRendered = 0;
			totalSBMeshes = SBManager.blockList.Count();
			foreach (var block in SBManager.blockList) {
				if ((g.boundingFrustum.Contains(block.boundingBox) != ContainmentType.Disjoint)
					|| g.remoteConsole.disableFrustumCheck) {
					block.render();
					numSBMeshesRendered++;
				}
			}
		}

		static void realRender()
		{
			{
				// The GUI sprite batch opened here in deferred mode is ended at the bottom, so
				// sprites queued while the 3D layers draw are only submitted after them.
				GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred);

				LineDrawer3D.begin();

				directionalLightDirection = new Vector3(-1, 1, 1);
				directionalLightDirection.Normalize();

				if (!g.remoteConsole.disableWalls)
				{
					renderWalls();
				}

				if (!g.remoteConsole.disableTerrain)
				{
					FloorRender.draw(g.GraphicsDevice);
				}

				if (!g.remoteConsole.disableShadows)
				{
					renderShadows();
				}

				g.player.render();

				ParticleManager.draw(g.tordeNoTime);

				if (!g.remoteConsole.disableObjects)
				{
					GameObjectRender.renderObjects();
				}

				if (!g.remoteConsole.disableEnemies)
				{
					EnemyRender.renderEnemies();
				}

				LineDrawer3D.end(g.GraphicsDevice, g.cameraProjectionMatrix, g.cameraViewMatrix);

				g.guiSpriteBatch.End();
			}
		}

		static Matrix[] transforms = new Matrix[64];
	}
}
