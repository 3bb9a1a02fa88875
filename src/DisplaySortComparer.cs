/*
 * Orders effects by SortName, or by DisplayName when SortName is null, ignoring case under
 * invariant culture; null effects and effects with neither name sort first and tie with each
 * other.
 */
using System;
using System.Collections.Generic;

namespace PriroTia.Common
{
	public class DisplaySortComparer : IComparer<Effect>
	{
		public static readonly DisplaySortComparer Instance = new DisplaySortComparer();
		private DisplaySortComparer() { }

		public int Compare(Effect e1, Effect e2)
		{
			var name1 = e1?.SortName ?? e1?.DisplayName;
			var name2 = e2?.SortName ?? e2?.DisplayName;

			if ((name1 == null) && (name2 == null))
				return 0;

			if (name1 == null)
				return -1;

			if (name2 == null)
				return 1;

			return string.Compare(name1, name2, StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
