using System;
using System.Collections.Generic;

namespace PriroTia.Common
{
	/// <summary>
	/// Sorts effects by SortName when it is set, otherwise by DisplayName, ignoring case under the
	/// invariant culture.
	/// </summary>
	public class DisplaySortComparer : IComparer<Effect>
	{
		public static readonly DisplaySortComparer Instance = new DisplaySortComparer();
		private DisplaySortComparer() { }

		public int Compare(Effect e1, Effect e2)
		{
			var effect1 = e1?.SortName ?? e1?.DisplayName;
			var effect2 = e2?.SortName ?? e2?.DisplayName;

			// A null effect, or one with no name, sorts before any named effect, and two of them
			// count as equal.
			if ((effect1 == null) && (effect2 == null))
				return 0;

			if (effect1 == null)
				return -1;

			if (effect2 == null)
				return 1;

			return string.Compare(effect1, effect2, StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
