/*
 * Builds the level floor as textured, height-sampled quads and draws it in frustum-culled chunks.
 * setFloorTextureData() must run before initialize(), because initialize() copies the texture into
 * the effect and divides UVs by the tiling value. initialize() covers a fixed 64×64-cell area in
 * 16×16-cell regions. Each region gets its own vertex buffer and a bounding box built from the
 * sampled corner heights. draw() tests each region's box against the camera frustum, draws the
 * rest, and records block counts for display.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;
using System;
using System.Collections.Generic;

namespace TordeNo
{
    /// <summary>
    /// One floor region; nFaces is its triangle count, and draw() sets renderedThisFrame on every
    /// call.
    /// </summary>
    class FloorVertexBufferInfo
    {
        public VertexBuffer vertexBuffer;
        public BoundingBox boundingBox;
        public int nFaces;
        public bool renderedThisFrame;
    }

    public static class FloorRender
    {
        static Microsoft.Xna.Framework.Graphics.BasicEffect floorEffect;
        static FloorVertexBufferInfo[] vertexBufferArray;

        static Texture2D floorTexture = null;

        /// <summary>
        /// UV divisor: a value of N repeats the texture every N cells; it must be nonzero before
        /// initialize().
        /// </summary>
        static float textureTiling = 0;

        public static int totalFloorBlocks;
        public static int renderedFloorBlocks;

        /// <summary>
        /// Bounds of the region being built; initialize() resets it per region and addFloor() grows
        /// it.
        /// </summary>
        private static BoundingBox bbComputer = new BoundingBox();

        /// <summary>
        /// Adds one 1×1 cell: map (x, y) becomes world (X, Z), and each corner's Y comes from
        /// FloorManager's height at that point.
        /// </summary>
        private static void addFloor(QuadBatchNormal qb, int x, int y, int floorCeilTexIndex)
        {

            float floorThickness = 1;

            float tiling = textureTiling;

            Vector3 topLeft = new Vector3(x, 0, y);

            QuadBatchNormal lbatch = qb;

            Vector3 topRight = topLeft + new Vector3(floorThickness, 0, 0);
            Vector3 botRight = topLeft + new Vector3(floorThickness, 0, floorThickness);
            Vector3 botLeft = topLeft + new Vector3(0, 0, floorThickness);

            topRight.Y = FloorManager.getHeightAt(topRight.X, topRight.Z);
            botRight.Y = FloorManager.getHeightAt(botRight.X, botRight.Z);
            botLeft.Y = FloorManager.getHeightAt(botLeft.X, botLeft.Z);
            topLeft.Y = FloorManager.getHeightAt(topLeft.X, topLeft.Z);

            // up face
            Vector2 t1 = new Vector2((x + floorThickness) / tiling, (y) / tiling);
            // Example: tiling 4 and cell (5, 2) give t1 = (1.5, 0.5) and t3 = (1.25, 0.75).
            Vector2 t2 = new Vector2((x + floorThickness) / tiling, (y + floorThickness) / tiling);
            Vector2 t3 = new Vector2((x) / tiling, (y + floorThickness) / tiling);
            Vector2 t4 = new Vector2((x) / tiling, (y) / tiling);

            // Corner order matches t1..t4, so each UV lands on its own corner.
            lbatch.addVertexAutocalculateNormal(topRight, t1);
            lbatch.addVertexAutocalculateNormal(botRight, t2);
            lbatch.addVertexAutocalculateNormal(botLeft, t3);
            lbatch.addVertexAutocalculateNormal(topLeft, t4);

            // Bounds use the sampled heights, so culling accounts for raised or lowered terrain.
            BoundingBoxHelper.addVertex(ref bbComputer, topRight);
            BoundingBoxHelper.addVertex(ref bbComputer, botRight);
            BoundingBoxHelper.addVertex(ref bbComputer, botLeft);
            BoundingBoxHelper.addVertex(ref bbComputer, topLeft);
        }


        /// <summary>
        /// Adds an sz×sz square of cells whose corner is (x, y), row by row.
        /// </summary>
        private static void addFloorBlock(QuadBatchNormal qb, int x, int y, int sz)
        {
            for (int yy = 0; yy < sz; yy++)
            {
                for (int xx = 0; xx < sz; xx++)
                {
                    addFloor(qb, x + xx, y + yy, 0);
                }
            }
        }

        public static void setFloorTextureData(Texture2D tex, float tiling)
        {
            floorTexture = tex;
            textureTiling = tiling;
        }

        /// <summary>
        /// tryes to check which phones suffers from Bug 28 (https://bugzilla.xamarin.com/show_bug.cgi?id=28)
        /// </summary>
        private static bool isProblematicLightningModel()
        {
            return g.isFaultyMali;
        }

        public static void initialize()
        {
            // 64 / 16 gives four regions per axis, so up to 16 buffers of 256 cells each.
            int fsz = 64 / 4;
            int x, y, nVertices;

            List<FloorVertexBufferInfo> bufferList = new List<FloorVertexBufferInfo>();

            floorEffect = new BasicEffect(g.GraphicsDevice);
            floorEffect.TextureEnabled = true;
            floorEffect.Texture = floorTexture;

            // Devices flagged by g.isFaultyMali get the floor without default lighting.
            if(!isProblematicLightningModel())
                floorEffect.EnableDefaultLighting();

            // One batch is cleared and reused for every region; its capacity covers the whole
            // 64×64 area.
            QuadBatchNormal lbatch = new QuadBatchNormal(null, 64 * 64);

            // build a vertex buffer for each 16x16 region of the map
            for (y = 0; y < 64; y += fsz)
            {
                for (x = 0; x < 64; x += fsz)
                {
                    lbatch.clear();
                    // Fresh bounds per region, so one region's box does not grow to include
                    // earlier regions.
                    bbComputer = new BoundingBox();

                    addFloorBlock(lbatch, x, y, fsz);

                    // Dividing the vertex count by 3 treats the vertices as a triangle list, as
                    // DrawPrimitives later does.
                    VertexBuffer vb = lbatch.getAsVertexBuffer(g.GraphicsDevice, BufferUsage.WriteOnly, out nVertices);

                    // Regions that yield no buffer are left out, so the array can hold fewer than
                    // 16 entries.
                    if (vb != null)
                        bufferList.Add(new FloorVertexBufferInfo()
                        {
                            vertexBuffer = vb,
                            nFaces = nVertices / 3,
                            boundingBox = bbComputer,
                        });
                }
            }

            vertexBufferArray = bufferList.ToArray();
        }

        /// <summary>
        /// Counters are incremented inside the pass loop, so with several passes they count
        /// region-pass pairs.
        /// </summary>
        public static void draw(Microsoft.Xna.Framework.Graphics.GraphicsDevice gd)
        {
            int rfaces = 0;

            floorEffect.World = Matrix.Identity;
            floorEffect.View = g.cameraViewMatrix;
            floorEffect.Projection = g.cameraProjectionMatrix;

            totalFloorBlocks = renderedFloorBlocks = 0;

            for (int pass = 0; pass < floorEffect.CurrentTechnique.Passes.Count; pass++)
            {
                EffectPass epass = floorEffect.CurrentTechnique.Passes[pass];
                epass.Apply();

                foreach (FloorVertexBufferInfo vertexBuffer in vertexBufferArray)
                {
                    totalFloorBlocks++;
                    // Only regions wholly outside the frustum are skipped; partly visible ones are
                    // drawn.
                    if (!g.remoteConsole.disableFrustumCheck &&
                        g.boundingFrustum.Contains(vertexBuffer.boundingBox) == ContainmentType.Disjoint)
                    {
                        vertexBuffer.renderedThisFrame = false;
                        continue;
                    }

                    vertexBuffer.renderedThisFrame = true;

                    gd.SetVertexBuffer(vertexBuffer.vertexBuffer);
                    gd.DrawPrimitives(PrimitiveType.TriangleList, 0, vertexBuffer.nFaces);

                    rfaces += vertexBuffer.nFaces;
                    renderedFloorBlocks++;
                }
            }
        }
    }
}
