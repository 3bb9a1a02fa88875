/*
 * Carries a game name and a list of effects to load as a menu, with a load type that defaults to
 * Overwrite and an empty item list.
 */
using PriroTia.Common.Converters;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriroTia.Common
{
	[Serializable]
	public class MenuLoadBlock : PriroTiaBlock
	{
		[JsonConverter(typeof(CamelCaseStringEnumConverter<MenuLoadType>))]
		public enum MenuLoadType
		{
			Overwrite,
			Append
		}

		[JsonProperty(PropertyName = "gameName")]
		public string GameName;
		[JsonProperty(PropertyName = "items")]
		public List<Effect> Items = new List<Effect>();
		[JsonProperty(PropertyName = "loadType")]
		public MenuLoadType? LoadType = MenuLoadType.Overwrite;

		public MenuLoadBlock() : base(BlockType.MenuLoad) { }
		public MenuLoadBlock(IEnumerable<Effect> items) : base(BlockType.MenuLoad)
		{
			Items = items.ToList();
		}
	}
}
