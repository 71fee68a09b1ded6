/*
 * Merges the vertex data of meshes that share one effect into a flat float array, baking each
 * mesh's world transform into positions and normals and widening a bounding box as vertices
 * arrive. The first mesh with data fixes the layout for all later ones. collapseToHwBuffers moves
 * the array into a GPU vertex buffer and drops the CPU copy, so per-vertex reads and
 * setVertexColor belong before it, while the counts keep working after. render draws the buffer as
 * an unindexed triangle list.
 */
using System;
using Snippets;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace TordeNo
{
	class SBMesh
	{
		public SBEffect effect;
		
		// position, normal, tex0 & padding
		private int positionIndex = -1;
		private int normalIndex = -1;
		private int uv0Index = -1;
		private int colorIndex = -1;
		/// <summary>
		/// Stride and offsets count floats, not bytes; -1 means no layout has been taken from a
		/// mesh yet.
		/// </summary>
		private int stride = -1;
		
		/// <summary>
		/// Stays -1 until collapse; before that, getNumVertexs derives the count from the
		/// accumulated array.
		/// </summary>
		private int vertexCount = -1;
		private int faceCount = -1;
		
		private float[] accumulatedData;	// to be collapsed into vertexBuffer
		
		private Type vertexType;
		
		private VertexBuffer vertexBuffer;
		public BoundingBox boundingBox;
		
		public SBMesh(SBEffect eff)
		{
			effect = eff;
			accumulatedData = null;
		}
		
		public int getNumVertexs()
		{
			if(vertexCount != -1)
				return vertexCount;
			else if(stride == -1 || accumulatedData == null)
				return 0;
			else
				return accumulatedData.Length / stride;
		}
		
		/// <summary>
		/// Every three consecutive vertices form a face; with stride 12 and 360 floats there are 30
		/// vertices and 10 faces.
		/// </summary>
		public int getNumFaces()
		{
			return getNumVertexs() / 3;
		}
		
		public Vector3 getVertexPosition(int nv)
		{
			// Vertex 2 with stride 12 and positionIndex 0 starts at float 24.
			int index = nv * stride + positionIndex;
			return new Vector3(
				accumulatedData[index + 0], accumulatedData[index + 1], accumulatedData[index + 2]);
		}
		
		public Vector3 getVertexNormal(int nv)
		{
			int index = nv * stride + normalIndex;
			return new Vector3(
				accumulatedData[index + 0], accumulatedData[index + 1], accumulatedData[index + 2]);
		}
		
		public void setVertexColor(int nv, byte col)
		{
			byte[] cols = new byte[]{col, col, col, 255};
			int index = nv * stride + colorIndex;
			// The color slot packs four bytes into one float, so the float index times 4 gives
			// BlockCopy's byte offset; the bytes are gray col with full alpha.
			System.Buffer.BlockCopy(cols, 0, accumulatedData, index*4, 4);
		}
		
		public void getFacePosition(int nf, out Vector3 v1, out Vector3 v2, out Vector3 v3)
		{
			v1 = getVertexPosition(nf*3 + 0);
			v2 = getVertexPosition(nf*3 + 1);
			v3 = getVertexPosition(nf*3 + 2);
		}
		
		// Helpers for insertMesh:
		private Vector3 getVect3FromArray(float[] fd, int index) {
			return new Vector3(fd[index+0], fd[index+1], fd[index+2]);
		}
		private Vector2 getVect2FromArray(float[] fd, int index) {
			return new Vector2(fd[index+0], fd[index+1]);
		}
		private void setVect3ToArray(float[] fd, int index, Vector3 val) {
			fd[index+0] = val.X;
			fd[index+1] = val.Y;
			fd[index+2] = val.Z;
		}
		private void setVect2ToArray(float[] fd, int index, Vector2 val) {
			fd[index+0] = val.X;
			fd[index+1] = val.Y;
		}
		
		private float[] checkCompliantMeshData(DorrarenMesh mesh)
		{
			ManipulableMeshData mmd = mesh.getMeshData();
			if(mmd == null)
				return null;
			// Only the first mesh with data sets the layout; later meshes are read with these
			// offsets without any check.
			if(stride == -1)
			{
				positionIndex = mmd.positionIndex;
				normalIndex = mmd.normalIndex;
				uv0Index = mmd.uv0Index;
				colorIndex = mmd.colorIndex;
				stride = mmd.stride;
				vertexType = mesh.calculateVertexType();
			}
			
			return mmd.vsData;
		}
		
		public void insertMesh(DorrarenMesh mesh, ref Matrix world,
			SBBlock.PositionModifier positionModifier = null)
		{
			// We check the float[] compatible data
			float[] cd = checkCompliantMeshData(mesh);
			if(cd == null)
				return;
				
			// Apply world matrix (position, normal), copy in an aux
			Vector3 pos, pos2, normal, normal2;
			Vector2 tex2;
			float[] cd2 = new float[cd.Length];
			// Normals use the world matrix without its translation, so they are rotated and scaled
			// but not moved.
			Matrix mn = world;
			mn.Translation = Vector3.Zero;
			// Working on a copy leaves the mesh's own array untouched; BlockCopy counts bytes,
			// hence Length*4.
			Buffer.BlockCopy(cd, 0, cd2, 0, cd2.Length*4);
			
			for(int i=0; i<cd2.Length; i+=stride)
			{
				pos = getVect3FromArray(cd2, i+positionIndex);
				tex2 = getVect2FromArray(cd2, i+uv0Index);
				normal = getVect3FromArray(cd2, i+normalIndex);
				Vector3.Transform(ref pos, ref world, out pos2);
				Vector3.Transform(ref normal, ref mn, out normal2);
				// The modifier sees world-space values and may change position, normal and texture
				// coordinate before they are written back.
				if(positionModifier != null)
					positionModifier(ref pos2, ref normal2, ref tex2);
				setVect3ToArray(cd2, i+positionIndex, pos2);	// update positions
				setVect2ToArray(cd2, i+uv0Index, tex2);
				setVect3ToArray(cd2, i+normalIndex, normal2);	// update normals
				
				// build boundingBox:
				if(i==0 && accumulatedData==null) {
					boundingBox.Min = pos2;
					boundingBox.Max = pos2;
				} else {
					if(boundingBox.Min.X > pos2.X)		boundingBox.Min.X = pos2.X;
					if(boundingBox.Min.Y > pos2.Y)		boundingBox.Min.Y = pos2.Y;
					if(boundingBox.Min.Z > pos2.Z)		boundingBox.Min.Z = pos2.Z;
					if(boundingBox.Max.X < pos2.X)		boundingBox.Max.X = pos2.X;
					if(boundingBox.Max.Y < pos2.Y)		boundingBox.Max.Y = pos2.Y;
					if(boundingBox.Max.Z < pos2.Z)		boundingBox.Max.Z = pos2.Z;
				}
			}
			
			// Accumulate in merged mesh array
			if(accumulatedData == null)
			{
				accumulatedData = cd2;
			}
			else
			{
				float[] aux = new float[accumulatedData.Length + cd.Length];
				System.Buffer.BlockCopy(accumulatedData, 0, aux, 0, accumulatedData.Length*4);
				System.Buffer.BlockCopy(cd2, 0, aux, accumulatedData.Length*4, cd2.Length*4);
				accumulatedData = aux;
			}
		}
		
		public int collapseToHwBuffers(GraphicsDevice gd)
		{
			if(accumulatedData == null)
				return 0;
			byte[] accBytes = new byte[accumulatedData.Length * 4];
			Buffer.BlockCopy(accumulatedData, 0, accBytes, 0, accBytes.Length);
			
			// clear unused memory
			accumulatedData = null;
			
			// For example, 1440 bytes with stride 12 give 30 vertices and 10 faces.
			vertexCount = accBytes.Length / (4 * stride);
			vertexBuffer = new VertexBuffer(gd, vertexType, vertexCount, BufferUsage.WriteOnly);
			vertexBuffer.SetData(accBytes);
			
			faceCount = vertexCount / 3;
			return faceCount;
		}
		
		public int render()
		{
			int numfaces = 0;
			if(vertexBuffer == null)
				return numfaces;
			
			// The world is identity because transforms were baked in at insertion; if the effect
			// is not a BasicEffect, ef is null and the next line throws.
			BasicEffect ef = effect.effect as BasicEffect;
			ef.World = Matrix.Identity;
			ef.View = g.cameraViewMatrix;
			ef.Projection = g.cameraProjectionMatrix;
			ef.DirectionalLight0.Enabled = false;
			ef.DirectionalLight0.DiffuseColor = Color.Red.ToVector3();
			Vector3 v = new Vector3(1f, 0f, -1f);
			v.Normalize();
			ef.DirectionalLight0.Direction = v;
			ef.AmbientLightColor = Color.White.ToVector3();
			ef.DiffuseColor = Color.White.ToVector3();
			ef.PreferPerPixelLighting = false;
			
			GraphicsDevice gd = g.GraphicsDevice;
			// Each pass draws the whole buffer, and the returned count adds faceCount per pass.
			for(int i = 0; i < ef.CurrentTechnique.Passes.Count; i++)
			{
				// Apply the basiceffect pass:
				EffectPass p = ef.CurrentTechnique.Passes[i];
				p.Apply();
				
				// Now the stuff for manual rendering:
				gd.SetVertexBuffer(vertexBuffer);
				gd.DrawPrimitives(PrimitiveType.TriangleList, 0, faceCount);
				numfaces += faceCount;
			}
			
			return numfaces;
		}
	}
}
