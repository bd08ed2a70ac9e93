/*
 * Plain dictionary from uint keys to objects that adds no members.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace FlexCel.XlsAdapter
{
	#region CellCache
	internal sealed class CreatePrepared:Dictionary<uint, object>
	{
	}
	#endregion

}
