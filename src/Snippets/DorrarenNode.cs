using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;

namespace Snippets
{
    /// <summary>
    /// This class models the indivisual nodes of the geometry tree.
    /// Important functions: getToWorldLocationTransform - YOU CAN CALL THIS ONLY AFTER THE POSE OF THE MODEL HAS BEEN BUILD! CHECK mod.render - if it has been called and mod.getCurrentTransforms are filled, then you are Ok calling this
    /// Pot. Buggy things: animations are extracted, but not tested or faithfully used. The same goes for the skinning info.
    /// </summary>
    [DebuggerDisplay("{name} {keyframe}")]
    public class DorrarenNode
    {
        /// <summary>
        /// name of the node - last card in the three, iris, body, etc. Can be null
        /// </summary>
        public String name;

        /// <summary>
        /// ID of the current node. It is the same value as its index in DorrarenModel.nodeList
        /// </summary>
        public int ID;

        /// <summary>
        /// The one last node in the current parent node. It is null, if you are the root node
        /// </summary>
        public DorrarenNode parent;

        /// <summary>
        /// list of children. Null if no children - if it is null then you are a leaf node. :-D
        /// </summary>
        public DorrarenNode[] children;

        /// <summary>
        /// Useful if you want to call backwards to the model, step1: get the node, step2:get its model though this.
        /// </summary>
        public DorrarenModel parentModel;

        /// <summary>
        /// How to make scaling, translation, rotation to this node. DorrarenKeyframe.getTransform makes one matrix containing all these info. used in DorrarenModel.computeWorldTransforms
        /// </summary>
        public DorrarenKeyframe keyframe;

        /// <summary>
        /// meshes contained in this node. Can be null if this node has no meshes attached - used at renderWithWorldTransforms
        /// </summary>
        public DorrarenMesh[] meshes;

        /// <summary>
        /// This is mostly useful for calculating the world transform of the skinning.
        /// at DorrarenMesh.renderWithSkinnedEffect() we just reference this matrix to spawn the proper model - negating any previously transformations to them.
        /// </summary>
        public Matrix inverseBindPose;

        public bool loadNodeFromTree(DorrarenModel model, KMLTree tree, DorrarenNode parent)
        {
            this.parent = parent;
            this.parentModel = model;
            // Nodes without a name get an empty string, not null.
            name = tree.getString("name", "");
            // Defaults to -1 when missing, which would break indexing into the model's transform
            // array.
            ID = tree.getInt("id", -1);
            byte[] buffer;
            buffer = tree.getBytes("transform");
            // Local transform relative to the parent node, stored as scale, rotation and
            // translation.
            keyframe = DorrarenKeyframe.fromSRTArray(buffer);


            buffer = tree.getBytes("invBindPose");
            DorrarenKeyframe bindPoseKeyframe = DorrarenKeyframe.fromSRTArray(buffer);
            // Baked to a matrix once at load, since the bind pose does not change.
            inverseBindPose = bindPoseKeyframe.getTransform();

            KMLTree meshTree = tree.getSubtree("meshes");

            // Meshes resolve through the model, so the model's mesh list must already be loaded.
            meshes = this.loadMeshData(model, meshTree);

            // recursive!
            KMLTree childTree = tree.getSubtree("children");
            // No children subtree leaves children null, which marks a leaf.
            if (childTree == null)
            {
                return true;
            }

            // recursive!
            children = this.loadChildrenData(model, childTree);


            return true;

        }

        private DorrarenNode[] loadChildrenData(DorrarenModel model, KMLTree childTree)
        {
            List<DorrarenNode> tempNodeList = new List<DorrarenNode>();

            List<KMLTree> resultList = childTree.findAll("node");

            foreach (KMLTree curNodeTree in resultList)
            {
                DorrarenNode current = new DorrarenNode();

                // Each child is loaded depth-first and gets this node as parent before its own
                // children load.
                current.loadNodeFromTree(model, curNodeTree, this);

                tempNodeList.Add(current);




            }

            return tempNodeList.ToArray();
        }

        private DorrarenMesh[] loadMeshData(DorrarenModel model, KMLTree meshTree)
        {
            if (meshTree == null)
            {
                return null;
            }

            List<KMLTree> resultList = meshTree.findAll("meshIndex");

            List<DorrarenMesh> tempMeshList = new List<DorrarenMesh>();

            foreach (KMLTree meshIndexTree in resultList)
            {
                int meshIndex = cpp.atoi(meshIndexTree.getValue());
                DorrarenMesh mesh = model.getMeshByIndex(meshIndex);
                // Indices out of range are skipped silently, so a node can end up with fewer
                // meshes than listed.
                if (mesh != null)
                {
                    tempMeshList.Add(mesh);
                    // A mesh listed under several nodes keeps only the last node as its parent.
                    mesh.setParentNode(this);
                }
            }

            return tempMeshList.ToArray();
        }

        public void addChildrenToNodeList(ref List<DorrarenNode> nodeList)
        {
            if (children == null)
                return;


            foreach (DorrarenNode node in children)
            {
                // Pre-order: each node is added before its descendants, keeping parents ahead of
                // children.
                nodeList.Add(node);

                node.addChildrenToNodeList(ref nodeList);
            }
            return;
        }

        public Matrix getTransform()
        {
            return keyframe.getTransform();
        }
    }

    /// <summary>
    /// Vertex data kept as a flat float array on the CPU so it can be read and changed after
    /// loading.
    /// </summary>
    public class ManipulableMeshData
    {
        public int positionIndex = -1;
        public int normalIndex = -1;
        public int uv0Index = -1;
        public int colorIndex = -1;

        public int skinningIndex = -1;

        public float[] vsData = null;

        public int stride;

        public bool hasVertexData()
        {
            return vsData != null;
        }

        /// <summary>
        /// Field offsets are in floats, in the order given; for example "P,N,U1" gives position 0,
        /// normal 3, uv 5 and stride 8.
        /// </summary>
        public void setFormat(string format)
        {
            int currentIndex = 0;

            if (String.IsNullOrEmpty(format))
            {
                throw new Exception("VS format error");
            }
			
			string[] storage = format.Split(',');

            for (int i = 0; i < storage.Length; i++)
            {
            	switch (storage[i])
            	{
            	case "P":				
	                this.positionIndex = currentIndex;
                    currentIndex += 3;
                    break;
                case "N":
                    this.normalIndex = currentIndex;
                    currentIndex += 3;
                    break;
                case "U1":
                    this.uv0Index = currentIndex;
                    currentIndex += 2;
                    break;
                case "C":
                    this.colorIndex = currentIndex;
                    // Color takes one float slot.
                    currentIndex += 1;
                    break;
                // Skinning takes four float slots.
                case "S":
                    this.skinningIndex = currentIndex;
                    currentIndex += 4;
                    break;
                default:
                	throw new Exception("Unknown VS format field: " + storage[i]);
                }
            }

            // Stride is in floats per vertex, not bytes.
            stride = currentIndex;
        }

        public int getNumVertexs()
        {
            // Integer division drops any trailing partial vertex; a stride of zero would throw.
            return vsData.Length / stride;
        }

        public Vector3 getPosition(int nVertex)
        {
            Int32 offset = nVertex * stride;
            // Out-of-range vertices return zero instead of throwing.
            if (offset < 0 || offset >= this.vsData.Length)
            {
                return Vector3.Zero;
            }

            float x = this.vsData[offset + positionIndex];
            float y = this.vsData[offset + positionIndex + 1];
            float z = this.vsData[offset + positionIndex + 2];

            return new Vector3(x, y, z);

        }

    }
}
