/*
 * Shows a short expanding halo where the screen was touched, using a fixed pool of four slots.
 * addTouch claims the first free slot and drops the touch when all four are busy. render draws
 * each used slot through g.guiSpriteBatch, and drawing also ages the slot, so halos fade only
 * while render is being called.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace TordeNo
{
    public class TouchParticle
    {
        public bool used;
        public Vector2 pos;
        public float alpha;
        public float scale;
    }

    public static class TouchParticleManager
    {
        static TouchParticle[] particle;

        static TouchParticleManager()
        {
            particle = new TouchParticle[4];

            for (int i = 0; i < particle.Length; i++)
            {
                particle[i] = new TouchParticle();
            }

        }

        public static void addTouch(float x, float y)
        {
            for (int i = 0; i < 4; i++)
            {
                if (!particle[i].used)
                {
                    particle[i].pos.X = x;
                    particle[i].pos.Y = y;
                    particle[i].scale = 1;
                    particle[i].alpha = 1;
                    particle[i].used = true;
                    return;
                }

            }
        }

        public static void render()
        {
            for (int i = 0; i < particle.Length; i++)
            {
                if (particle[i].used)
                {
                    drawParticle(particle[i]);
                }
            }
        }

        static void drawParticle(TouchParticle part)
        {
            Color color = new Color(1f, 1f, 1f, part.alpha);
            float szx = (64 * part.scale);
            float szy = (64 * part.scale);

            // The square is 64 pixels at scale 1, centred on the touch point.
            Rectangle r = new Rectangle((int)(part.pos.X - szx * 0.5f),
                (int)(part.pos.Y - szy * 0.5f), (int)szx, (int)szy);

            g.guiSpriteBatch.Draw(ParticleRects.tex, r, ParticleRects.halo1, color);

            // Alpha falls by 3 per second and scale grows by 3 times itself per second. At 1/60 s
            // per frame that is -0.05 alpha and x1.05 scale, so a halo lasts about 20 frames
            // before its slot is freed.
            part.alpha -= g.tordeNoTime.secondsThisFrame * 3;
            part.scale += g.tordeNoTime.secondsThisFrame * part.scale * 3;

            if (part.alpha <= 0)
                part.used = false;
        }
    }
}
