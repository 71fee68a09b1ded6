/*
 * Draws the level's visible game objects as billboards or 3D models between one
 * BillboardHelper.begin() and end(). renderObjects() walks objectList up to its first null slot
 * and skips invisible objects and those projecting more than 50 pixels off screen. renderObject()
 * then picks how to draw each remaining object from the interfaces it implements.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TordeNo
{
    public static class GameObjectRender
    {
        public static bool initialize()
        {
            return true;
        }

        /// <summary>
        /// ILameBillboard is checked first, so it wins even over IModel3DObject; a 3D object whose
        /// draw3DModel() returns false falls back to a plain billboard.
        /// </summary>
        private static void renderObject(GameObject obj)
        {
            #region lameBillboard
            if (obj is ILameBillboard)
            {
                BillboardHelper.drawLameBillboard(obj.getPosition(),
                                                  obj.getSourceSpriteRectangle(),
                                                  obj.scale);
                return;
            }
            #endregion

            if (obj is IModel3DObject)
            {
                IModel3DObject object3d = obj as IModel3DObject;

                if (object3d.draw3DModel())
                    return;

                // else, draw a cliche billboard
            }

            BillboardHelper.draw(obj.getPosition(),
                                 obj.getSourceSpriteRectangle(),
                                 obj.scale);
        }

        public static void renderObjects()
        {
            int i;

            int nBillboardsThisFrame = 0;

            // Every billboard draw below has to fall between this begin() and the end() after the
            // loop.
            BillboardHelper.begin();

            for (i = 0; i < g.level.objectList.Length; i++)
            {
                // The array is treated as packed: the first null ends the loop, so objects after a
                // gap are never drawn.
                if (g.level.objectList[i] == null)
                    break;

                if (!g.level.objectList[i].visible)
                    continue;

                GameObject curObject = g.level.objectList[i];

                if (!g.remoteConsole.disableFrustumCheck)
                {
                    // The 50-pixel margin keeps objects near the edge from popping out early.
                    Vector3 pos2d = GTools.fastProject(ref g.game3dViewport, curObject.position.getVector3(), ref g.WVPMatrix);

                    // skip drawing objects outside of screen
                    if (pos2d.X < -50 ||
                        pos2d.Y < -50 ||
                        pos2d.X > g.screenWidth + 50 ||
                        pos2d.Y > g.screenHeight + 50)
                        continue;
                }

                renderObject(g.level.objectList[i]);

                nBillboardsThisFrame++;
            }

            BillboardHelper.end();

        }

    }
}
