using System.Collections.Generic;
using System.Linq;

namespace Common.UIFrame.Control.List;

public static class PListExtension
{
	/// <summary>
	/// Copies the items, in order, into a new PList.
	/// </summary>
	public static PList<T> ToPList<T>(this IEnumerable<T> collection)
	{
		return new PList<T>(collection.ToList());
	}
}
