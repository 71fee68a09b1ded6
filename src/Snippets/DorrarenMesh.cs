/*
 * Loads one mesh from a KML tree and draws it. Loading reads counts and vertex-format flags and
 * picks a vertex type from them. It then either uploads vertex and index bytes to GPU buffers, or,
 * for a manipulable mesh, flattens indexed data and keeps it as floats in the raw mesh data,
 * leaving the GPU buffers null. In both cases the vertex positions extend the mesh bounding box.
 * createEffect must run before rendering, so that the effect field holds a BasicEffect or a
 * SkinnedEffect for the two render methods to cast.
 */
using System;
using System.Linq;

using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	public class DorrarenMesh
	{
		string meshName;
		int meshIndex;

		int vertexCount;
		int faceCount;
		int materialID;

		bool hasNormals;
		bool hasColors;
		int uvChannels;
		/// <summary>
		/// Weights per vertex. Any value above zero makes the mesh skinned, selects the skinned
		/// vertex type and SkinnedEffect, and sets WeightsPerVertex.
		/// </summary>
		int maxSkinningBones;

		/// <summary>
		/// Set from whether the tree holds an index block; the render methods use it to choose
		/// between indexed and plain drawing.
		/// </summary>
		bool isIndexed;
		/// <summary>
		/// Bytes per index, 2 by default; 4 selects 32-bit indices for the GPU buffer.
		/// </summary>
		int indexSize;

		DorrarenNode parentNode;
		DorrarenModel parentModel;
		BoundingBox boundingBox;

		System.Type vertexType;
		VertexBuffer vertexBuffer;
		IndexBuffer indexBuffer;
		Effect effect;

		/// <summary>
		/// Reused between skinned draws and reallocated only when the node count changes.
		/// </summary>
		Matrix[] boneTransforms = null;

		// Needed to modify vertex data on the CPU (or just re-stream) - for example making a mesh sway
		ManipulableMeshData rawMeshData = new ManipulableMeshData();

		public int getMeshIndex()
		{
			return meshIndex;
		}

		public Effect getEffect()
		{
			return effect;
		}

		public void setEffect(Effect eff)
		{
			effect = eff;
		}

		public BoundingBox getBoundingBox()
		{
			return boundingBox;
		}

		public bool isSkinned()
		{
			return maxSkinningBones > 0;
		}

		internal void setParentNode(DorrarenNode node)
		{
			parentNode = node;
		}

		internal void setParentModel(DorrarenModel parentModel)
		{
			this.parentModel = parentModel;
		}

		/// <summary>
		/// Returns the visual object that owns this mesh
		/// </summary>
		public DorrarenModel getParentModel()
		{
			return parentModel;
		}

		public DorrarenMaterial getMaterial()
		{
			if (null == parentModel) { return null; }

			return parentModel.getMaterialByID(materialID);
		}

		/// <summary>
		/// Returns a reference to the raw vertex/index data.
		/// </summary>
		public ManipulableMeshData getMeshData()
		{
			return rawMeshData;
		}

		/// <summary>
		/// Loads mesh data from a KML Tree (internal use only)
		/// </summary>
		internal bool loadMeshFromTree(GraphicsDevice gd, KMLTree tree, bool manipulableMesh)
		{
			meshName = tree.getString("name", "");
			// Missing keys fall back to defaults. For example, no "indexSize" means 2-byte
			// indices, and no "hasNormals" means normals are assumed present.
			meshIndex = tree.getInt("idx", -1);

			// Mesh config
			vertexCount = tree.getInt("vertexs", 0);
			faceCount = tree.getInt("faces", 0);
			materialID = tree.getInt("material", -1);

			hasNormals = tree.getBool("hasNormals", true);
			hasColors = tree.getBool("hasColors", false);
			uvChannels = tree.getInt("uvChannels", 0);
			maxSkinningBones = tree.getInt("maxSkinningBones", 0);

			indexSize = tree.getInt("indexSize", 2);

			// An unsupported flag combination throws inside calculateVertexType; here that becomes
			// a false return instead of an exception.
			try
			{
				// Vertex type to be used for loading
				vertexType = calculateVertexType();
			}
			catch
			{
				return false;
			}

			// Vertex buffer
			int vtCount;

			byte[] vertexData = tree.getBytes("vsdata");

			// Index buffer
			byte[] indices = tree.getBytes("index");

			isIndexed = indices == null ? false : true;

			// The format sets the raw data's stride and positionIndex, which calculateBoundingBox
			// reads, so this must run before the bounding box pass.
			rawMeshData.setFormat(tree.getString("vsFormat", ""));

			if (manipulableMesh)
			{
				if (isIndexed)
				{
					// This will load a non-indexed mesh instead (as we need to track positions by vertex and not indexes)
					// The vertex count will increase (up to faceCount * 3)
					vertexData = convertVertexDataToNonIndexed(vertexData, indices, indexSize, vertexCount);
					indices = null;
					if (null == vertexData)
					{
						throw new Exception("Error: manipulable indexed mesh could not be transformed");
					}
				}

				// Conversion to floats needs whole 4-byte values; for example, 36 bytes give 9
				// floats.
				if (vertexData.Length % 4 != 0)
					throw new Exception("Wrong VS%4 data");

				rawMeshData.vsData = new float[vertexData.Length / 4];
				Buffer.BlockCopy(vertexData, 0, rawMeshData.vsData, 0, vertexData.Length);
			}
			else
			{
				vtCount = vertexCount;

				// Without an index block each triangle stores its own three vertices, so 10 faces
				// need 30 vertices.
				if (!isIndexed)
					vtCount = faceCount * 3;

				vertexBuffer = new VertexBuffer(gd, vertexType, vtCount, BufferUsage.WriteOnly);
				vertexBuffer.SetData<byte>(vertexData);

				if (isIndexed)
				{
					if (indices.Length > 0)
					{
						IndexElementSize ies = indexSize == 4 ? IndexElementSize.ThirtyTwoBits : IndexElementSize.SixteenBits;
						// Three indices per triangle: 10 faces give 30 indices.
						indexBuffer = new IndexBuffer(gd, ies, faceCount * 3, BufferUsage.WriteOnly);
						indexBuffer.SetData<byte>(indices);
					}
				}
			}

			// Bounding box calculation
			calculateBoundingBox(vertexData);
			return true;
		}
		
		private byte[] convertVertexDataToNonIndexed(byte[] vertexShaderData, byte[] indices, int indexSize, int vertexCount)
		{
			int i, j;
			MemoryStream ms = new MemoryStream();

			// Bytes per vertex, found by dividing total size by vertex count: 320 bytes for 10
			// vertices gives 32.
			int stride = vertexShaderData.Length / vertexCount;

			for (i = 0; i < indices.Length; i += indexSize)
			{
				j = 0;

				// Indices are assembled least significant byte first: bytes 5 and 1 give 5 + 1 *
				// 256 = 261.
				if (indexSize == 2)
				{
					j |= indices[i];
					j |= indices[i+1] << 8;
				}
				else
				{
					j |= indices[i];
					j |= indices[i+1] << 8;
					j |= indices[i+2] << 16;
					j |= indices[i+3] << 24;
				}

				int subIndex = stride * j;

				// Each index copies its whole vertex, so shared vertices are duplicated. The
				// output holds one vertex per index, in index order.
				ms.Write(vertexShaderData, subIndex, stride);
			}

			return ms.ToArray();
		}

		/// <summary>
		/// Expands the mesh bounding box with the position of every vertex
		/// </summary>
		private void calculateBoundingBox(byte[] vertexData)
		{
			// Stride and positionIndex count floats, hence the factor 4. With stride 8 and
			// positionIndex 0, each vertex spans 32 bytes and its position is the first 12. The
			// box starts at its zero default, which addVertex treats as empty and replaces with
			// the first position.
			for (int i = 0; i < vertexData.Length / (rawMeshData.stride * 4); ++i)
			{
				int subIndex = i * rawMeshData.stride * 4 + rawMeshData.positionIndex * 4;

				Vector3 pos;
				pos.X = BitConverter.ToSingle(vertexData, subIndex);
				pos.Y = BitConverter.ToSingle(vertexData, subIndex + 4);
				pos.Z = BitConverter.ToSingle(vertexData, subIndex + 8);

				BoundingBoxHelper.addVertex(ref boundingBox, pos);
			}
		}

		/// <summary>
		/// Calculates the vertex format for a given model
		/// </summary>
		public System.Type calculateVertexType()
		{
			// Only three combinations are accepted, all with normals and exactly one UV channel;
			// colors are accepted only without skinning.
			if (hasNormals && !hasColors && uvChannels == 1 && maxSkinningBones == 0)
			{
				return typeof(VertexPositionNormalTexture);
			}

			if (hasNormals && !hasColors && uvChannels == 1 && maxSkinningBones > 0)
			{
				// Skinned vertex definition declared here
				return typeof(VertexPositionNormalTextureSkin);
			}

			if (hasNormals && hasColors && uvChannels == 1 && maxSkinningBones == 0)
			{
				return typeof(VertexPositionNormalTextureColor);
			}

			throw new Exception("Unknown vertex type");
		}

		public int getMaxSkinningBones()
		{
			return maxSkinningBones;
		}

		Texture2D loadModelTexture(string fn)
		{
			return Tools.safeLoadTexture2D(fn);
		}

		/// <summary>
		/// Creates an effect for a mesh with a given texture
		/// </summary>
		internal void createEffect(GraphicsDevice gd, DorrarenMaterial material)
		{
			// Find the texture file to load
			string sampleFileName = material.contentFileName;

			// Unskinned meshes get a BasicEffect, textured only when a content file name is set.
			// Skinned meshes get a SkinnedEffect that loads its texture from the same name without
			// that check.
			if (maxSkinningBones == 0)
			{
				BasicEffect be = new BasicEffect(gd);
				if (sampleFileName != null)
				{
					be.TextureEnabled = true;
					be.Texture = loadModelTexture(sampleFileName);
				}
				else
				{
					be.TextureEnabled = false;
				}
				be.DiffuseColor = Color.White.ToVector3();
				be.AmbientLightColor = Color.White.ToVector3();
				effect = be;
			}
			else
			{
				// Load a skinned effect
				SkinnedEffect sfx = new SkinnedEffect(gd);
				sfx.Texture = loadModelTexture(sampleFileName);
				sfx.DiffuseColor = Color.White.ToVector3();
				sfx.AmbientLightColor = Color.White.ToVector3();
				
				// No spec.
				sfx.SpecularColor = Color.Black.ToVector3();
				
				sfx.WeightsPerVertex = maxSkinningBones;
				// No object emissive light
				sfx.EmissiveColor = Color.Black.ToVector3();
				effect = sfx;
			}
		}

		public void renderWithSkinnedEffect(GraphicsDevice gd, DorrarenNode[] nodeList, Matrix[] worldTransforms,
			Matrix projection, Matrix view, Matrix world, DorrarenModel.ShaderSetupCallback shaderSetupCallback = null)
		{
			// Meshes without a GPU vertex buffer, such as those loaded as manipulable, draw
			// nothing.
			if (vertexBuffer == null) { return; }

			SkinnedEffect sfx = effect as SkinnedEffect;

			sfx.World = world;
			sfx.View = view;
			sfx.Projection = projection;

			// A callback takes over the remaining setup. Otherwise one white directional light
			// along (1, 0, -1), normalized to about (0.707, 0, -0.707), plus white ambient is
			// applied.
			if (shaderSetupCallback != null)
			{
				shaderSetupCallback(sfx, parentModel, meshName, ref world);
			}
			else
			{
				// Let there be light!
				sfx.DirectionalLight0.Enabled = true;
				sfx.DirectionalLight0.DiffuseColor = Color.White.ToVector3(); // white light emited
				Vector3 dir = new Vector3(1, 0, -1);
				dir.Normalize();
				sfx.DirectionalLight0.Direction = dir;  // Give it its direction
				sfx.AmbientLightColor = Color.White.ToVector3(); // white ambient
				sfx.DiffuseColor = Color.White.ToVector3(); // white also
				sfx.EmissiveColor = Color.Black.ToVector3();
			}
			
			if (boneTransforms == null || boneTransforms.Length != nodeList.Count())
			{
				boneTransforms = new Matrix[nodeList.Count()];
			}
			
			for (int i = 0; i < boneTransforms.Length; ++i)
			{
				// The inverse bind pose comes first, then the node's animated world transform;
				// with XNA's row-vector matrices the left factor applies first. This moves a
				// vertex from bind space into the node's current pose.
				boneTransforms[i] = nodeList[i].inverseBindPose * (worldTransforms[i]);
			}
			
			sfx.SetBoneTransforms(boneTransforms);
			
			for (int i = 0; i < sfx.CurrentTechnique.Passes.Count; ++i)
			{
				EffectPass pass = sfx.CurrentTechnique.Passes[i];

				if (pass != null)
				{
					pass.Apply();

					// Indexed meshes also bind the index buffer; plain meshes draw faceCount
					// triangles from consecutive vertices.
					if (isIndexed)
					{
						gd.SetVertexBuffer(vertexBuffer);
						gd.Indices = indexBuffer;
						gd.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, faceCount * 3, 0, faceCount);
					}
					else
					{
						gd.SetVertexBuffer(vertexBuffer);
						gd.DrawPrimitives(PrimitiveType.TriangleList, 0, faceCount);
					}
				}
			}
		}
		
		public void renderWithBasicEffect(GraphicsDevice gd, Matrix projection, Matrix view, Matrix world, DorrarenModel.ShaderSetupCallback shaderSetupCallback = null)
		{
			if (vertexBuffer == null) { return; }
			// Empty meshes return before any effect state is set.
			if (faceCount <= 0) { return; }

			// The cast gives null for any other effect type, in which case the matrices are not
			// set here.
			BasicEffect bfx = effect as BasicEffect;
			if (bfx != null)
			{
				bfx.World = world;
				bfx.View = view;
				bfx.Projection = projection;
			}

			if (shaderSetupCallback != null)
			{
				shaderSetupCallback(effect, parentModel, meshName, ref world);
			}
			else
			{
				bfx.DirectionalLight0.Enabled = true;
				// Default lighting here is gray, dimmer than the white used for skinned meshes,
				// and per-pixel lighting is turned off.
				bfx.DirectionalLight0.DiffuseColor = Color.Gray.ToVector3(); // gray light emited
				Vector3 dir = new Vector3(1, 0, -1);
				dir.Normalize();
				bfx.DirectionalLight0.Direction = dir;  // Give it its direction
				bfx.AmbientLightColor = Color.Gray.ToVector3(); // gray ambient
				bfx.DiffuseColor = Color.Gray.ToVector3(); // gray also
				bfx.PreferPerPixelLighting = false;
			}

			foreach (EffectPass pass in effect.CurrentTechnique.Passes)
			{
				if (pass != null)
				{
					pass.Apply();

					if (isIndexed)
					{
						gd.SetVertexBuffer(vertexBuffer);
						gd.Indices = indexBuffer;
						gd.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, faceCount * 3, 0, faceCount);
					}
					else
					{
						gd.SetVertexBuffer(vertexBuffer);
						gd.DrawPrimitives(PrimitiveType.TriangleList, 0, faceCount);
					}
				}
			}
		}
	}
}
