using Microsoft.Xna.Framework;
using System.Diagnostics;

namespace Snippets
{
    /// <summary>
    /// Location and spacing of one glyph within a font texture.
    /// </summary>
    [DebuggerDisplay("{rect}")]
    public struct CharacterInfo
    {
        // The bounding rectangle of the item within the texture
        public Rectangle rect;

        // The horizontal kerning to place the item next to the End of the previous one
        public int leftDelta;

        // The horizontal kerning to place the next item next to the End of this one
        public int rightDelta;
    }



}
