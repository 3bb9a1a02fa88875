/*
 * A Shutdown block with no payload.
 */
using System;

namespace PriroTia.Common
{
	[Serializable]
	public class ShutdownBlock : PriroTiaBlock
	{
		public ShutdownBlock() : base(BlockType.Shutdown) { }
	}
}
