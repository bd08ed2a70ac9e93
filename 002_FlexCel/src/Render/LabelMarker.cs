/*
 * Maps a data point index to its label; lookups return null when the index is absent, and
 * AutoMappers records the highest index added.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class LabelMarker : Dictionary<int, LetFnExpr>
	{
		#region Properties
		internal int AutoMappers;
		internal LetFnExpr this[int index]
		{
			get
			{
				LetFnExpr ps;
				if (TryGetValue(index, out ps))
					return ps;
				return null;
			}
		}

		#endregion

		#region Tools
		internal void ShowInternal(int index, LetFnExpr label)
		{
			if (index > AutoMappers) AutoMappers = index;
			// Dictionary.Add throws on a duplicate index.
			Add(index, label);
		}
		#endregion
	}
}
