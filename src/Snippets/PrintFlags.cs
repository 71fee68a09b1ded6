/*
 * Bit flags for text printing, meant to be combined with OR; many names are aliases of one bit, so
 * Center, CENTER, XCenter, CenterHorizontally and AddCenterW all equal Centered.
 */
namespace Snippets
{
    public enum PrintFlags
    {
        None = 0,
        Centered = 0x1,
        Colorize = 0x2,
        Alpha = 0x4,
        RightAlign = 0x8,
        Scale = 0x20,
        FixedFont = 0x40,
        Center = Centered,
        CENTER = Centered,
        XCenter = Centered,
        CenterHorizontally = Centered,
        AddCenterW = Centered,
        AnchorRight = RightAlign,
        RightAlinged = RightAlign,
        /// <summary>
        /// VCenter and AnchorMiddle share this bit, and no name uses 0x10.
        /// </summary>
        AddCenterH = 0x80,
        VCenter = AddCenterH,
        AnchorMiddle = AddCenterH,
        Bottom = 0x100,
        Outline = 0x200,
        Shadow = 0x400,
        ColorizeShadow = 0x800,
        Interline = 0x1000
    }
}
