using Microsoft.Xna.Framework.Graphics;

namespace TordeNo
{
    /// <summary>
    /// Implemented by objects that draw a 3D model.
    /// </summary>
    interface IModel3DObject
    {
        /// <summary>
        /// returns wether it drew something
        /// </summary>
        bool draw3DModel();
    }
}
