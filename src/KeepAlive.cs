/*
 * A KeepAlive block with no payload, also available as a shared instance.
 */
using System;

namespace PriroTia.Common
{
	[Serializable]
	public class KeepAlive : PriroTiaBlock
	{
		public static readonly KeepAlive Instance = new KeepAlive();

		public KeepAlive() : base(BlockType.KeepAlive) { }
	}
}
