/*
 * Static list of batch blocks; createStaticBatchBlock does not register the block it returns,
 * addBlock does.
 */
using System.Collections.Generic;

namespace TordeNo
{
	static class SBManager
	{
		public static List<SBBlock> blockList = new List<SBBlock>();
		
		public static SBBlock createStaticBatchBlock()
		{
			return new SBBlock();
		}
		
		public static void addBlock(SBBlock block)
		{
			blockList.Add(block);
		}
		
		public static void clearBlocks()
		{
			blockList.Clear();
		}
	}
}
