/*
 * Keeps a fixed pool of 512 reusable particles and draws the live ones through one alpha-tested
 * multi-quad batch. emitParticle takes a free slot and fills it according to its type. draw runs
 * once per frame, updating and queueing each used particle between multiBatch.begin and end. The
 * static constructor calls initialize, so g.GraphicsDevice and ParticleRects.tex must be ready
 * before the class is first touched.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;

namespace TordeNo
{
    public static class ParticleManager
    {
        static Particle[] particle;
        static MultiQuadBatchAlpha multiBatch;
        static QuadBatchAlpha batch;
        static AlphaTestEffect effect;
        static DepthStencilState particleDepthStencilState;

        static ParticleManager()
        {
            initialize();
        }

        public static void initialize()
        {
            particle = new Particle[512];
            for (int i = 0; i < particle.Length; i++)
            {
                particle[i] = new Particle();

            }

            effect = new AlphaTestEffect(g.GraphicsDevice);
            effect.VertexColorEnabled = true;
            effect.Texture = ParticleRects.tex;

            batch = new QuadBatchAlpha(g.GraphicsDevice, effect, 256, null);

            // Depth writes are off for particles, so overlapping translucent quads do not cut each
            // other out through the depth buffer.
            particleDepthStencilState =new DepthStencilState();
            particleDepthStencilState.DepthBufferWriteEnable = false;

            multiBatch = new MultiQuadBatchAlpha(g.GraphicsDevice, effect, 256,16);

        }

        static Particle getFreeParticle()
        {
            for (int i = 0; i < particle.Length; i++)
            {
                if (particle[i].used == false)
                {
                    return particle[i];
                }
            }
            // When all 512 slots are in use, slot 0 is reused and its live particle is
            // overwritten.
            return particle[0];
        }

        public static Particle emitParticle(ParticleType type, Vector3 position)
        {
            Particle p = getFreeParticle();
            // Shared fields are reset first, so a reused particle keeps nothing from its previous
            // use.
            p.affectGravity = false;
            p.speedX = 0;
            p.speedY = 0;
            p.color = Color.White;
            switch (type)
            {
                case ParticleType.WalkSmoke:
                    p.type = type;
                    p.srcRect = ParticleRects.smoke1;
                    p.position = position;
                    p.position.Y += 0.3f;
                    p.alpha = 0.8f;
                    p.setDisappearTime(0.5f);
                    p.scale = 1.5f;
                    p.scaleDelta = -3f;
                    p.speedY = 0.8f;
                    p.initialize(multiBatch,ParticleRects.tex);
                    return p;
            }
            // Only WalkSmoke is handled; any other type returns null after the slot's shared
            // fields were reset.
            return null;
        }

        public static void draw(TordeNoTime kgt)
        {
            multiBatch.begin(g.GraphicsDevice, g.cameraProjectionMatrix,
                            g.cameraViewMatrix, Matrix.Identity);

            for (int i = 0; i < particle.Length; i++)
            {
                if (particle[i].used)
                {
                    particle[i].update(kgt);
                    particle[i].draw(kgt);
                }
            }


            // The previous depth state is saved and restored after end, so the no-write state
            // applies only to the particle quads.
            DepthStencilState oldDs = g.GraphicsDevice.DepthStencilState;
            g.GraphicsDevice.DepthStencilState = particleDepthStencilState;
            multiBatch.end(g.GraphicsDevice);

            g.GraphicsDevice.DepthStencilState = oldDs;
        }

    }
}
