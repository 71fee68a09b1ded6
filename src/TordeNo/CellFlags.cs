/*
 * Bit flags for a cell, each on its own bit, combinable with OR.
 */
namespace TordeNo
{
    public enum CellFlags
    {
        NoEnemyAllowed = 1,
        NoPlayerAllowed = 2,
        RemoveThis = 4
    }
}
