/*
 * Builds the static wall meshes for the current level. createLevelGeometry clears the block and
 * effect managers, picks a wall texture and UV divisor for the world, and cuts the grid into 16 by
 * 16 cell regions. Each region becomes a batch block holding one cube node per wall cell, chosen
 * by Render.getTileType, so Render.cubeNodes must be filled first. The positionModifier and
 * effectDecisionFunc callbacks shape the vertices and share effects per material as nodes are
 * inserted. Ambient occlusion then runs over all blocks before they are moved to hardware buffers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TordeNo
{
	static class StaticLevelCreation
	{
		static int pushedTriangles = 0;

		static Texture2D baseTexture;
		static int textureDivisor;

		static SBEffect effectDecisionFunc(Snippets.DorrarenMesh mesh)
		{
			string effName = null;
			SBEffect eff = null;
			mesh.getParentModel();
			Snippets.DorrarenMaterial mat = mesh.getMaterial();

			if (eff == null)
			{
				BasicEffect basicEffect;

				effName = string.Format("{0} #default", mat.contentFileName);
				eff = SBEffectManager.getEffectByName(effName);

				if (eff == null)
				{
					eff = new SBEffect();
					eff.name = effName;
					eff.effect = basicEffect = new BasicEffect(g.GraphicsDevice);
					basicEffect.TextureEnabled = true;
					basicEffect.Texture = Snippets.Tools.safeLoadTexture2D(mat.contentFileName);
					if (mat.contentFileName.Contains("test512"))
					{
						if (baseTexture != null)
						{
							basicEffect.Texture = baseTexture;
						}
					}
					basicEffect.DiffuseColor = Color.White.ToVector3();
					basicEffect.AmbientLightColor = Color.White.ToVector3();
					basicEffect.VertexColorEnabled = true;
					SBEffectManager.addEffect(eff);
				}
			}

			return eff;
		}

		static float fracPart(float val)
		{
			return val - (float)Math.Floor(val);
		}

		static void positionModifier(ref Vector3 pos, ref Vector3 normal, ref Vector2 tex)
		{
			// Heights are halved and set on the floor. Faces whose normal is at least 0.6 vertical
			// get world-planar UVs, e.g. X 12 with divisor 8 gives u 1.5, so tops tile across
			// neighbouring cubes.
			pos.Y /= 2f;
			pos.Y += FloorManager.getHeightAt(pos.X, pos.Z);

			float abs = Math.Abs(normal.Y);

			if (abs >= 0.6f)
			{
				float u = pos.X / textureDivisor;
				float v = pos.Z / textureDivisor;

				tex.X = u;
				tex.Y = v;
			}
		}

		static void addBlock(SBBlock block, int type, float x, float y, float z)
		{
			Matrix cubeTransform = Matrix.CreateTranslation(x, y, z);

			block.insertNode(
				Render.cubeNodes[type],
				ref cubeTransform,
				effectDecisionFunc,
				positionModifier
			);
		}

		static void createGeometryRegion(int x, int y, int sx, int sy)
		{
			SBBlock block = SBManager.createStaticBatchBlock();

			for (int j = y; j < y + sy; j++)
			{
				for (int i = x; i < x + sx; i++)
				{
					Matrix cubeTransform;

					Cell cell = g.level.getCellAt(i, j);
					if (cell != null && cell.isWall)
					{
						int type = Render.getTileType(i, j);
						// Cubes sit at cell centers, e.g. cell (3, 5) at (3.5, 0, 5.5).
						cubeTransform = Matrix.CreateTranslation(i + 0.5f, 0, j + 0.5f);

						block.insertNode(
							Render.cubeNodes[type],
							ref cubeTransform,
							effectDecisionFunc,
							positionModifier
						);
					}
				}
			}

			block.computeBoundingBoxFromSubmeshes();
	
			// Regions without walls are dropped.
			if (!block.isEmpty())
				SBManager.addBlock(block);
		}

		public static void createLevelGeometry()
		{
			int rx = 16, ry = 16;

			pushedTriangles = 0;
			    
			SBManager.clearBlocks();
			SBEffectManager.clear();
			GC.Collect();

			switch (g.currentWorld)
			{
				case 0:
					baseTexture = null;
					textureDivisor = 8;
					break;
				case 1:
					baseTexture = g.tex.wallTexture[0];
					textureDivisor = 8;
					break;
				case 2:
					baseTexture = g.tex.wallTexture[1];
					textureDivisor = 4;
					break;
				case 3:
					baseTexture = g.tex.wallTexture[3];
					textureDivisor = 8;
					break;
				case 4:
					baseTexture = g.tex.wallTexture[2];
					textureDivisor = 4;
					break;
				case 5:
					baseTexture = g.tex.wallTexture[4];
					textureDivisor = 4;
					break;
				default:
					baseTexture = null;
					textureDivisor = 8;
					break;
			}

			// Regions past the last full step still start, e.g. a width of 40 gives regions at 0,
			// 16 and 32.
			for (int j = 0; j < g.level.getHeight(); j += ry)
			{
				for (int i = 0; i < g.level.getWidth(); i += rx) {
					createGeometryRegion(i, j, rx, ry);
				}
			}

			
			TordeNo.AmbientOcclusion.AmbientOcclusionCalculation.calculate();
			foreach (var block in SBManager.blockList)
			{
				pushedTriangles += block.collapseToHwBuffers(g.GraphicsDevice);
			}
		}
		}
}
