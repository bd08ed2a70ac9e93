/*
 * Holds a string with its integer position and a size set after construction, plus a plain list
 * type that collects such entries.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region class MemberSpec
	class MemberSpec
	{
		internal int PreMaster;

		internal TUISize TypeConverters;

		internal MemberSpec( string text, int position)
		{
			TypeInfos = text;
			PreMaster = position;
		}
		internal string TypeInfos;
	}
	#endregion

	#region class DebugFieldInfo
	class DebugFieldInfo : List<MemberSpec>
	{
	}
	#endregion
}
