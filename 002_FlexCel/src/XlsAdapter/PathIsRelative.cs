using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A sortable list of <see cref="BusyLock"/>.
	/// </summary>
	internal class PathIsRelative: List<BusyLock>
	{
	}
}
