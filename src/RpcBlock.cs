/*
 * Names a method with its arguments and a target, which the constructor leaves unset.
 */
using Newtonsoft.Json;
using System.Linq;

namespace PriroTia.Common
{
	public class RpcBlock : PriroTiaBlock
	{
		[JsonProperty(PropertyName = "method")]
		public string Method;
		[JsonProperty(PropertyName = "args")]
		public object[] Args;
		[JsonProperty(PropertyName = "target")]
		public RpcTarget Target;

		public RpcBlock(string method, params object[] args) : base(BlockType.Rpc)
		{
			Method = method;
			// A null args array stays null; otherwise ToArray stores a new array.
			Args = args?.ToArray();
		}
	}
}
