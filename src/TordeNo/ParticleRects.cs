/*
 * Loads the particle texture pack from its XML description and texture asset, then caches the
 * named sprite rectangles as static fields so callers can pair the shared tex with a rectangle
 * without looking names up again. initialize must run before tex or any rectangle is read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;

namespace TordeNo
{
    static class ParticleRects
    {
        static TexturePack texturePack;

        public static Texture2D tex
        {
            get { return texturePack.tex; }
        }

        public static Rectangle smoke1;
        public static Rectangle fireball;
        public static Rectangle gunshotSmoke;
        public static Rectangle missile;
        public static Rectangle arrow;
        public static Rectangle rectangle;
        public static Rectangle halo1;
        public static Rectangle[] blood;
        public static Rectangle[] vblood;

        public static void initialize()
        {
            texturePack = new TexturePack();
            texturePack.initialize("Content/tex/particles/particles.xml", "tex/particles/particles");

            acquireData();
        }

        static void acquireData()
        {
            smoke1 = texturePack.getSpriteRectangleByName("smoke1.png");
            fireball = texturePack.getSpriteRectangleByName("fireball.png");
            gunshotSmoke = texturePack.getSpriteRectangleByName("gunshotSmoke.png");
            missile = texturePack.getSpriteRectangleByName("missile.png");
            arrow = texturePack.getSpriteRectangleByName("arrow.png");
            rectangle = texturePack.getSpriteRectangleByName("rect.png");
            halo1 = texturePack.getSpriteRectangleByName("halo1.png");

            blood = new Rectangle[4];
            vblood = new Rectangle[4];

            // Names are numbered from 1, so sang1.png lands in blood[0] and sang4.png in blood[3];
            // vblood follows the same pattern.
            for (int i = 0; i < 4; i++)
            {
                blood[i] = texturePack.getSpriteRectangleByName(
                    string.Format("sang{0}.png", i + 1));
                vblood[i] = texturePack.getSpriteRectangleByName(
                    string.Format("sangv{0}.png", i + 1));
            }
        }
    }
}
