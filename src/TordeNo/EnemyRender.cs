/*
 * Draws each enemy near the screen and works out a screen-edge direction for markers of enemies
 * heading toward the player. renderEnemies() walks the level's enemy list and projects each
 * position with the shared world-view-projection matrix. It skips enemies more than 100 pixels off
 * screen unless the remote console turns culling off. renderEnemyMarkers() projects each
 * approaching enemy's head into GUI coordinates and passes drawMark() a direction chosen by which
 * edge area the head falls in.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace TordeNo
{
    public static class EnemyRender
    {
        public static bool initialize()
        {
            return true;
        }

        /// <summary>
        /// Half-open range [v1, v2): for v1 5 and v2 10, value 5 gives true and value 10 gives
        /// false.
        /// </summary>
        private static bool valueBetween(float value, float v1, float v2)
        {

            if (value < v1)
                return false;

            if (value >= v2)
                return false;

            return true;
        }

        public static void renderEnemies()
        {

            foreach (GenericEnemy curEnemy in g.level.enemyList)
            {
                // Null slots are skipped and the rest of the list is still drawn.
                if (curEnemy == null)
                    continue;

                if (!g.remoteConsole.disableFrustumCheck)
                {
                    // The 100-pixel margin keeps enemies that stick out past the screen edge from
                    // vanishing early.
                    Vector3 pos2d = GTools.fastProject(ref g.game3dViewport, curEnemy.position.getVector3(), ref g.WVPMatrix);

                    // skip drawing enemies outside of screen
                    if (pos2d.X < -100 ||
                        pos2d.Y < -100 ||
                        pos2d.X > g.screenWidth + 100 ||
                        pos2d.Y > g.screenHeight + 100)
                        continue;
                }


                curEnemy.render();
            }
        }

        private static void drawMark(float x, float y, Direction4Ways dir, float distance)
        {
        }

        /// <summary>
        /// True when the enemy's facing matches the sign of the offset to the player on either
        /// axis. Example: player at (5, 0), enemy at (0, 3) facing +X gives an offset of (5, -3);
        /// the X signs match, so it returns true. A zero component matches a zero offset too, so an
        /// enemy on the player's column counts on X.
        /// </summary>
        private static bool isEnemyApproachingPlayer(GenericEnemy enemy)
        {
            Vector2 playerpos = g.player.position.getVector2();
            Vector2 enemypos = enemy.position.getVector2();

            Vector2 diffPos = playerpos - enemypos;
            Vector2 unitDir = GTools.directionToVector(enemy.direction);

            if (Math.Sign(diffPos.X) == Math.Sign(unitDir.X))
                return true;

            if (Math.Sign(diffPos.Y) == Math.Sign(unitDir.Y))
                return true;

            return false;
        }

        public static void renderEnemyMarkers()
        {
            // GUI y of the 3D viewport's bottom edge; heads projected below it lie in the HUD
            // area.
            float refy = GTools.screenToGui(new Vector2(0, g.game3dViewport.Y + g.game3dViewport.Height)).Y;

            foreach (GenericEnemy en in g.level.enemyList)
            {
                if (en == null)
                    continue;

                if (!isEnemyApproachingPlayer(en))
                    continue;

                // Projects a point 0.5 above the enemy's position with the camera matrices and an
                // identity world.
                Vector3 enemyHeadpos = en.position.getVector3() + new Vector3(0, 0.5f, 0);
                Vector3 _2dBottomHead = g.game3dViewport.Project(enemyHeadpos, g.cameraProjectionMatrix, g.cameraViewMatrix, Matrix.Identity);
                Vector2 _2dBottomHeadgui = GTools.screenToGui(new Vector2(_2dBottomHead.X, _2dBottomHead.Y));

                float distanceToPlayer = (en.position.getVector2() - g.player.position.getVector2()).Length();

                // First match wins: below the viewport gives Up, then the left 80 units give
                // Right, the right 80 give Left, and above y 180 gives Down; anything else gets no
                // marker.
                if (_2dBottomHeadgui.Y > refy)
                    drawMark(_2dBottomHeadgui.X, _2dBottomHeadgui.Y, Direction4Ways.Up, distanceToPlayer);
                else if (_2dBottomHeadgui.X < 80)
                    drawMark(_2dBottomHeadgui.X, _2dBottomHeadgui.Y, Direction4Ways.Right, distanceToPlayer);
                else if (_2dBottomHeadgui.X > g.guiWidth - 80)
                    drawMark(_2dBottomHeadgui.X, _2dBottomHeadgui.Y, Direction4Ways.Left, distanceToPlayer);
                else if (_2dBottomHeadgui.Y < 180)
                    drawMark(_2dBottomHeadgui.X, _2dBottomHeadgui.Y, Direction4Ways.Down, distanceToPlayer);

            }
        }

    }
}
