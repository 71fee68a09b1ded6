/*
 * Loads a k3d model, gzip-compressed or not, from a content file or a memory stream and parses it
 * as a KMLTree. Its meshes, node hierarchy, materials and animations become arrays owned by one
 * DorrarenModel. Meshes are extracted before the hierarchy because nodes look meshes up by index,
 * and effects and the bounding box are built last, once nodes and materials exist. Rendering
 * composes each node's local transform with its parent's into the shared currentTransforms array,
 * then draws the meshes of every node that has them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
    //-----------------
    // DorrarenModel
    //-----------------
    public class DorrarenModel
    {
        /// <summary>
        /// Meshes in file order; a node's meshIndex entries refer to positions in this array.
        /// </summary>
        private DorrarenMesh[] meshList = null;

        private DorrarenNode rootNode = null;

        /// <summary>
        /// All nodes in preorder: the root, then each child followed by its subtree.
        /// computeWorldTransforms relies on every parent preceding its children and on each node's
        /// ID equaling its index here.
        /// </summary>
        private DorrarenNode[] nodeList = null;

        /// <summary>
        /// Subset of nodeList, in the same order, holding only nodes whose meshes array is
        /// non-null, so rendering and bounding-box code can iterate it without null checks.
        /// </summary>
        private DorrarenNode[] nodeListWithMeshes = null;

        private DorrarenMaterial[] materialList = null;

        /// <summary>
        /// Indexed by animation ID from DorrarenAnimationNameMapping, so slots for registered
        /// animations missing from the file stay null.
        /// </summary>
        private DorrarenAnimation[] animationList = null;

        private Dictionary<string, DorrarenAnimation> animationDictionaryByString = null;

        /// <summary>
        /// World transform per node, indexed by node ID. The same array is overwritten by every
        /// computeWorldTransforms call, including the ones made by render and renderSubnode.
        /// </summary>
        private Matrix[] currentTransforms;

        /// <summary>
        /// When set, renderWithWorldTransforms draws mesh-bearing nodes from last to first.
        /// </summary>
        private bool invertedMeshRender = false;

        private BoundingBox approximateBoundingBox;

        public delegate Effect EffectCreationCallback(DorrarenMesh mesh, DorrarenMaterial material);

        // load a DorrarenModel
        public static DorrarenModel load(ref DorrarenModel model, string fn,EffectCreationCallback callback = null, bool manipulableMesh = false)
        {
            // A null reference is replaced by a new model that the caller receives through ref; an
            // existing instance is reloaded in place, and its arrays are overwritten.
            if (model == null)
            {
                model = new DorrarenModel();
            }
            model.loadFromFile(fn, callback, manipulableMesh);


            return model;
        }

        public static DorrarenModel load(ref DorrarenModel model, MemoryStream ms, string fnForReference, EffectCreationCallback callback = null, bool manipulableMesh = false)
        {
            if (model == null)
            {
                model = new DorrarenModel();
            }
            // fnForReference is only used to locate material textures relative to the model's
            // folder.
            model.loadFromMemoryStream(ms, fnForReference, callback, manipulableMesh);


            return model;
        }

        /// <summary>
        /// WARNING: WARNING: WARNING: WARNING: WARNING: WARNING:
        /// WARNING: WARNING: WARNING: WARNING: WARNING: WARNING:
        /// </summary>
        internal DorrarenNode[] getNodeList()
        {
			return nodeList;
        }

        public DorrarenModel setInvertedMeshRender()
        {
            this.invertedMeshRender = true;

            return this;
        }

        public DorrarenNode getNodeByName(string name)
        {
            // Linear scan that returns the first node with a matching name, or null; unnamed nodes
            // carry the empty string.
            foreach (DorrarenNode n in nodeList)
            {
                if (n.name == name)
                    return n;
            }
            return null;
        }

        public DorrarenAnimation getAnimationByName(string name)
        {
            // Stays null until extractAnimations has run on a file that has an animations subtree.
            if (animationDictionaryByString == null)
                return null;

            DorrarenAnimation anim;

            if (!animationDictionaryByString.TryGetValue(name, out anim))
                return null;

            return anim;
        }

        public DorrarenAnimation getAnimationByIndex(int index)
        {
            if (animationList == null || index < 0 || index >= animationList.Length)
            {
                return null;
            }
            return animationList[index];
        }

        private void extractAnimations(KMLTree animationsTree)
        {
            if (animationsTree == null)
            {
                return;
            }

            List<KMLTree> resultList;

            resultList = animationsTree.findAll("animation");

            // Sized by the number of registered animations rather than by how many the file holds,
            // so it can be indexed directly by animID.
            animationList = new DorrarenAnimation[DorrarenAnimationNameMapping.getNumAnimations()];

            animationDictionaryByString = new Dictionary<string, DorrarenAnimation>();
			
            for (int i = 0; i < resultList.Count(); i++)
            {
                KMLTree curSubTree = resultList[i];
                DorrarenAnimation animation = DorrarenAnimation.createFromKMLTree(curSubTree, this);


                AnimNameToInt animIDMapping = DorrarenAnimationNameMapping.getMappingFromName(animation.name);

                // Every animation in the file must be registered in the name mapping; otherwise
                // loading stops with an exception.
                if (animIDMapping == null)
                {
                    throw new Exception("Error: unregistered animation " + animation.name);
                }

                animation.animID = animIDMapping.animationID;

                animation.defaultLooped = animIDMapping.isLooped;

                animationList[animation.animID] = animation;


                // Dictionary.Add throws on a duplicate key, so two animations with the same name
                // also stop loading.
                animationDictionaryByString.Add(animation.name, animation);

            }

            return;
        }

        private bool extractHierarchy(KMLTree hierarchy)
        {
            rootNode = new DorrarenNode();

            List<KMLTree> resultList = hierarchy.findAll("node");

            // The hierarchy must yield exactly one top-level node; zero or several throw.
            if (resultList.Count() != 1)
            {
                throw new Exception("Weird root node...");
            }

            // Loading recurses through the children, setting each node's parent, keyframe and
            // meshes.
            rootNode.loadNodeFromTree(this, resultList[0], null);

            List<DorrarenNode> nodeList = new List<DorrarenNode>();
            nodeList.Add(rootNode);

            // Adding the root first and then each child before its own subtree produces the
            // preorder that computeWorldTransforms depends on.
            rootNode.addChildrenToNodeList(ref nodeList);

            this.nodeList = nodeList.ToArray();

            List<DorrarenNode> listNodesWithMeshes = new List<DorrarenNode>();

            foreach (DorrarenNode n in this.nodeList)
            {
                if (n.meshes != null) // we don't wanna any longer null references
                {
                    listNodesWithMeshes.Add(n);
                }
            }

            this.nodeListWithMeshes = listNodesWithMeshes.ToArray();

            // One slot per node, filled by computeWorldTransforms.
            this.currentTransforms = new Matrix[nodeList.Count()];


            return true;
        }

        private bool extractMeshes(GraphicsDevice gd, KMLTree meshes, bool manipulableMesh)
        {
            List<DorrarenMesh> tempMeshList = new List<DorrarenMesh>();

            List<KMLTree> resultList = meshes.findAll("mesh");

            foreach (KMLTree curMeshTree in resultList)
            {
                DorrarenMesh currentMesh = new DorrarenMesh();

                // The same manipulableMesh flag later decides whether effects are created at all.
                currentMesh.loadMeshFromTree(gd, curMeshTree, manipulableMesh);

                currentMesh.setParentModel(this);

                tempMeshList.Add(currentMesh);
            }
            this.meshList = tempMeshList.ToArray();

            return true;

        }

        private bool extractMaterials(KMLTree materials, string modelFileName)
        {
            String modelFNWithoutPath = Path.GetFileName(modelFileName);
            // Example: "Content/models/ship.k3d" gives the file name "ship.k3d" and the path
            // "Content/models/", which becomes "models/" once the prefix is stripped below.
            String modelPath = modelFileName.Substring(0, modelFileName.Length - modelFNWithoutPath.Length);
            if (modelPath.StartsWith("Content/"))
            {
                modelPath = modelPath.Substring("Content/".Length);
            }

            List<DorrarenMaterial> tempMaterialList = new List<DorrarenMaterial>();

            List<KMLTree> resultList = materials.findAll("material");

            for (int i = 0; i < resultList.Count(); i++)
            {
                DorrarenMaterial current = new DorrarenMaterial();

                // A material's ID is its position among the "material" entries, which is what
                // getMaterialByID indexes.
                current.ID = i;

                current.textureFileName = resultList[i].getString("fn", "");

                if (!String.IsNullOrEmpty(current.textureFileName))
                {
                    // Continuing the example, a texture "hull.png" gives the content name
                    // "models/hull"; with no texture, contentFileName is not set.
                    current.contentFileName = modelPath + System.IO.Path.GetFileNameWithoutExtension(current.textureFileName);
                }

                var nameBuffer = resultList[i].getBytes("name");

                if (nameBuffer == null)
                    current.materialName = "";
                else
                    current.materialName = cpp.bytesToString(nameBuffer);

                tempMaterialList.Add(current);
            }
            this.materialList = tempMaterialList.ToArray();

            return true;
        }

        private void createEffectsForMeshes(GraphicsDevice gd, DorrarenModel.EffectCreationCallback effectCreationCallback)
        {
            foreach (DorrarenMesh mesh in this.meshList)
            {
                // An effect returned by the callback replaces the default; with no callback, or a
                // null result, the mesh builds its own effect from its material.
                if (effectCreationCallback != null)
                {
                    Effect effect = effectCreationCallback(mesh, mesh.getMaterial());

                    if (effect != null)
                    {
                        mesh.setEffect(effect);
                        continue;
                    }
                }

                mesh.createEffect(gd, mesh.getMaterial());

            }


        }

        public DorrarenMaterial getMaterialByID(int id)
        {
            // Out-of-range IDs, negative ones included, return null instead of throwing.
            if (id < 0 || id >= materialList.Length)
                return null;

            return this.materialList[id];
        }

        public DorrarenModel loadFromFile(string fn, EffectCreationCallback effectCreationCallback = null, bool manipulableMesh = false)
        {
            // Appends ".k3d" unless the name already ends with it in any letter case, so "ship"
            // becomes "ship.k3d" and "SHIP.K3D" stays as is.
            if (!fn.ToLower().EndsWith(".k3d"))
            {
                fn += ".k3d";
            }

            MemoryStream ms = FileIO.readContentFile(fn);

            if (ms == null)
            {
                throw new FileNotFoundException(fn);
            }

            // Compressed content is detected and inflated here; loadFromMemoryStream checks again,
            // so streams passed directly to load are handled too.
            if (GZipTools.isCompressedStream(ms))
            {
                ms = GZipTools.getDecompressedStream(ms, false);
            }

            return this.loadFromMemoryStream(ms, fn, effectCreationCallback, manipulableMesh);
        }

        private DorrarenModel loadFromMemoryStream(MemoryStream ms, string fileNameForReference, EffectCreationCallback effectCreationCallback = null, bool manipulableMesh = false)
        {
            if (GZipTools.isCompressedStream(ms))
            {
                ms = GZipTools.getDecompressedStream(ms, false);
            }

            // The device comes from TordeNo.g rather than from a parameter, and it is needed for
            // creating meshes and effects.
            GraphicsDevice gd = TordeNo.g.GraphicsDevice;

			KMLTree tree = KMLTree.createKMLTree(ms);

            if (tree == null)
            {
                throw new Exception("Invalid k3d format");
            }

            KMLTree meshes = tree.getSubtree("meshes");

            // Meshes must exist before the hierarchy, because each node resolves its meshIndex
            // entries through getMeshByIndex while it loads.
            this.extractMeshes(gd, meshes, manipulableMesh);

            KMLTree hierarchy = tree.getSubtree("hierarchy");

            this.extractHierarchy(hierarchy);


            KMLTree materials = tree.getSubtree("materials");

            // Materials are read before effects are created, because effect creation asks each
            // mesh for its material.
            this.extractMaterials(materials, fileNameForReference);

            KMLTree animations = tree.getSubtree("animations");

            this.extractAnimations(animations);

            // When manipulableMesh is true, effect creation is skipped entirely.
            if (!manipulableMesh)
                this.createEffectsForMeshes(gd, effectCreationCallback);


            // Runs last, because it needs the hierarchy and the node world transforms.
            computeApproximateBoundingBox();

            return this;
        }




        private void computeApproximateBoundingBox()
        {
        	// The box reflects the pose held by the node keyframes at the moment of the call.
        	this.computeWorldTransforms();
            for (int i = 0; i < nodeListWithMeshes.Length; i++)
            {
            	DorrarenNode current = nodeListWithMeshes[i];
                Matrix transform = currentTransforms[current.ID];
                foreach (DorrarenMesh mesh in current.meshes)
                {
                    // Each mesh's local box is transformed by its node's world transform and
                    // merged into the running box.
                    BoundingBoxHelper.addTransformedBoundingBox(ref approximateBoundingBox, ref transform, mesh.getBoundingBox());
                }

            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public BoundingBox getApproximateBoundingBox()
        {
            return approximateBoundingBox;
        }

        public Matrix[] computeWorldTransforms()
        {
            // A single forward pass works because parents come before children in nodeList, so a
            // parent's entry is already final when a child reads it. Example: root R, child C and
            // grandchild G give R, C*R and G*C*R, so local transforms apply first.
            for (int i = 0; i < nodeList.Count(); i++)
            {
                if (nodeList[i].parent == null)
                {
                    currentTransforms[i] = nodeList[i].getTransform();
                }
                else
                {
                    // The parent's ID is used as its index, so IDs in the file must match preorder
                    // positions.
                    int parentIndex = nodeList[i].parent.ID;
                    currentTransforms[i] = nodeList[i].getTransform() * currentTransforms[parentIndex];
                }
            }

            return currentTransforms;
        }

        public delegate void ShaderSetupCallback(Effect effect, DorrarenModel model, string meshName, ref Matrix world);


        public void render(GraphicsDevice gd, ref Matrix projection, ref Matrix view, Matrix world, DorrarenModel.ShaderSetupCallback shaderSetupCallback = null)
        {
            // Forwards to the ref overload, so a world matrix held in a property or temporary can
            // be passed.
            render(gd, ref projection, ref view, ref world, shaderSetupCallback);		
			return;
        }

        /// <summary>
        /// Render a mesh, according to the root note given
        /// 
        /// DANGER: do not performance test this function. this function is VERY SLOW due to drawPrimitives being immediate
        /// 
        /// </summary>
        public void render(GraphicsDevice gd, ref Matrix projection, ref Matrix view, ref Matrix world, DorrarenModel.ShaderSetupCallback shaderSetupCallback = null)
        {
            // Recomputes every world transform from the current keyframes, so keyframe changes
            // show up on each call.
            computeWorldTransforms();

            this.renderWithWorldTransforms(gd, currentTransforms, ref projection, ref view, ref world, shaderSetupCallback);

            return;
        }

        public void renderWithWorldTransforms(GraphicsDevice gd, Matrix[] transforms, ref Matrix projection, ref Matrix view, ref Matrix world, DorrarenModel.ShaderSetupCallback shaderSetupCallback = null)
        {
            for (int n = 0; n < nodeListWithMeshes.Count(); n++)
            {
                DorrarenNode curNode;

                if (invertedMeshRender)
                {
                    // Reverses the order: with three mesh nodes, n = 0 draws index 2 and n = 2
                    // draws index 0.
                    curNode = nodeListWithMeshes[nodeListWithMeshes.Count() - 1 - n];
                }
                else
                {
                    curNode = nodeListWithMeshes[n];
                }
                // The node's world transform is applied before the caller's world matrix.
                Matrix currentTransform = transforms[curNode.ID] * world;
                foreach (DorrarenMesh mesh in curNode.meshes)
                {

                    // Skinned meshes get the whole node list, the transform array and the bare
                    // world matrix; other meshes get only the combined node-and-world matrix.
                    if (mesh.isSkinned())
                    {
                        mesh.renderWithSkinnedEffect(gd, nodeList, transforms, projection, view, world, shaderSetupCallback);

                    }
                    else
                    {

                        mesh.renderWithBasicEffect(gd, projection, view, currentTransform, shaderSetupCallback);
                    }
                }
            }
        }



        public void renderSubnode(DorrarenNode node, ref Matrix world, DorrarenModel.ShaderSetupCallback shaderSetupCallback = null)
        {
            // Takes the device and the projection and view matrices from TordeNo.g.
            this.renderSubnode(TordeNo.g.GraphicsDevice, node, ref TordeNo.g.cameraProjectionMatrix, ref TordeNo.g.cameraViewMatrix, ref world, shaderSetupCallback);
        }
        /// <summary>
        /// render just the mesh defined by the node
        /// </summary>


        public void renderSubnode(GraphicsDevice gd, DorrarenNode renderedNode, ref Matrix projection, ref Matrix view, ref Matrix world, DorrarenModel.ShaderSetupCallback shaderSetupCallback = null)
        {
            // A null node draws nothing.
            if (renderedNode == null)
                return;

            // Every node's world transform is recomputed, since skinned meshes below receive the
            // full array.
            computeWorldTransforms();

            Matrix renderTransform = currentTransforms[renderedNode.ID] * world;

            foreach (DorrarenMesh mesh in renderedNode.meshes)
            {

                if (mesh.isSkinned())
                {
                    mesh.renderWithSkinnedEffect(gd, nodeList, currentTransforms, projection, view, world, shaderSetupCallback);

                }
                else
                {
                    mesh.renderWithBasicEffect(gd, projection, view, renderTransform, shaderSetupCallback);
                }
            }
        }

        public Matrix[] getCurrentTransforms()
        {
            // Returns the shared array itself, so its contents change on the next
            // computeWorldTransforms or render call.
            return currentTransforms;
        }

        /// <summary>
		/// WARNING: WARNING; WARNING: WARNING: WARNING: WARNING: WARNING: WARNING: WARNING: WARNING:
		/// WARNING: WARNING; WARNING: WARNING: WARNING: WARNING: WARNING: WARNING: WARNING: WARNING:
		/// WARNING: WARNING; WARNING: WARNING: WARNING: WARNING: WARNING: WARNING: WARNING: WARNING:
        /// </summary>
        internal DorrarenMesh getMeshByIndex(int idx)
        {
            // Used while nodes load to resolve mesh indices; an out-of-range index returns null,
            // and that node skips the mesh.
            if (idx < 0 || idx >= meshList.Length)
                return null;

            return meshList[idx];
        }

        public List<Texture2D> getTextureList()
        {
            List<Texture2D> t = new List<Texture2D>();
            for (int i = 0; i < meshList.Count(); i++)
            {
                Effect e = meshList[i].getEffect();
                // Meshes without an effect contribute nothing.
                if (e == null)
                {
                    continue;
                }

                // Only BasicEffect and SkinnedEffect textures are collected, and a null Texture
                // property is still added to the list.
                if (e is BasicEffect)
                {
                    t.Add((e as BasicEffect).Texture);
                }
                else if (e is SkinnedEffect)
                {
                    t.Add((e as SkinnedEffect).Texture);
                }
            }



            return t;
        }
    } // DorrarenModel

}
