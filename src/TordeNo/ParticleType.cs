/*
 * Particle kinds; walk smoke is the only one listed.
 */
namespace TordeNo
{
    public enum ParticleType {WalkSmoke}

 

 
}
