/*
 * Groups inserted model meshes into one merged mesh per effect, so geometry sharing an effect
 * comes from a single vertex buffer. Callers insert nodes first, then call collapseToHwBuffers
 * once to move the data to the GPU, then call render; a mesh that has not been collapsed draws
 * nothing. The block's bounding box is computed on request as the union of its submesh boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Snippets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TordeNo
{
	class SBBlock
	{
		public List<SBMesh> meshList = new List<SBMesh>();
		public BoundingBox boundingBox;
		
		/// <summary>
		/// Linear search by reference equality; a block holds at most one SBMesh per effect because
		/// insertNode creates one only when this returns null.
		/// </summary>
		private SBMesh getMeshByEffect(SBEffect effect)
		{
			for(int i=0; i<meshList.Count(); ++i)
			{
				if(meshList[i].effect == effect)
					return meshList[i];
			}
			return null;
		}
		
		public bool isEmpty()
		{
			return meshList.Count() <= 0;
		}
	
		//// -> Insertion of nodes, before collapsing.
		public delegate SBEffect EffectDecision(DorrarenMesh mesh);
		public delegate void PositionModifier(ref Vector3 pos, ref Vector3 normal, ref Vector2 tex);
		public void insertNode(DorrarenNode node, ref Matrix world, EffectDecision effectDecisionFunc,
			PositionModifier positionModifier = null)
		{
			Matrix[] nodeWorlds = node.parentModel.computeWorldTransforms();
			foreach(DorrarenMesh mesh in node.meshes)
			{
				SBEffect tryEffect = effectDecisionFunc(mesh);
				if(tryEffect == null)
					continue;
				
				SBMesh sbmesh = getMeshByEffect(tryEffect);
				if(sbmesh == null)
				{
					sbmesh = new SBMesh(tryEffect);
					meshList.Add(sbmesh);
				}
				// The node's transform is looked up by node ID in the model's array and combined
				// with the block's world; with XNA's row-vector convention the node transform is
				// applied first.
				Matrix m = nodeWorlds[node.ID] * world;
				sbmesh.insertMesh(mesh, ref m, positionModifier);
			}
		}
		
		//// -> End of insertion.
		
		public int collapseToHwBuffers(GraphicsDevice gd)
		{
			int numfaces = 0;
			foreach(SBMesh sbm in meshList)
			{
				numfaces += sbm.collapseToHwBuffers(gd);
			}
			return numfaces;
		}
		
		public int render()
		{
			int numfaces = 0;
			foreach(SBMesh sbm in meshList)
			{
				numfaces += sbm.render();
			}
			return numfaces;
		}
		
		public void computeBoundingBoxFromSubmeshes()
		{
			// An empty block gets a zero-size box at the origin rather than an inverted one.
			if(meshList.Count() == 0)
			{
				boundingBox.Min = boundingBox.Max = Vector3.Zero;
			}
			else
			{
				boundingBox.Min = meshList[0].boundingBox.Min;
				boundingBox.Max = meshList[0].boundingBox.Max;
				for(int i=1; i<meshList.Count(); i++)
				{
					Vector3 x;
					x = meshList[i].boundingBox.Min;
					if(boundingBox.Min.X > x.X)		boundingBox.Min.X = x.X;
					if(boundingBox.Min.Y > x.Y)		boundingBox.Min.Y = x.Y;
					if(boundingBox.Min.Z > x.Z)		boundingBox.Min.Z = x.Z;
					x = meshList[i].boundingBox.Max;
					if(boundingBox.Max.X < x.X)		boundingBox.Max.X = x.X;
					if(boundingBox.Max.Y < x.Y)		boundingBox.Max.Y = x.Y;
					if(boundingBox.Max.Z < x.Z)		boundingBox.Max.Z = x.Z;
				}
			}
		}
	
	}
}
