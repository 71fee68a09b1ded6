namespace Snippets
{
    /// <summary>
    /// Bit flags; 0x10 is left unused.
    /// </summary>
    public enum PrintFlags
    {
        None = 0,
        Centered = 0x1,
        Colorize = 0x2,
        Alpha = 0x4,
        RightAlign = 0x8,
        Scale = 0x20,
        FixedFont = 0x40
    }
}
