/*
 * Holds one grid cell's coordinates, height (cNoHeight until set), wall and floor indices, render
 * and visibility state, flags, links to other cells, and search bookkeeping fields.
 */
namespace TordeNo {
	[System.Diagnostics.DebuggerDisplay("x={x},y={y}")]
	public class Cell
	{
		public const int cNoHeight = -9999;
		
		public int height = cNoHeight;
		public int wallIndex = -1;
		
		public int x, y;
		public int floorIndex;
		
		public int lastTickRendered = 0;
		public int wallAlpha = 255;
		public bool isWall { get { return (wallIndex != -1); } }
		/// <summary>
		/// Static form of isWall that accepts null: a missing cell counts as no wall, so callers
		/// need no null check.
		/// </summary>
		public static bool IsWall(Cell cell)
		{
			if (cell == null) {
				return false;
			} else {
				return cell.wallIndex != -1;
			}
		}
		
		public bool transparentCell = false;
		public bool secretCell = false;
		public CellFlags flags = 0;
	
		public Cell[] connections = null;
		
		public int searchID = 0;
		public Cell searchParent = null;
		public int pathLenght;
	}
}
