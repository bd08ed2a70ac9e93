/*
 * Pairs a case-insensitive string map with a reader so that both can be passed together.
 */
using FlexCel.XlsAdapter;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region TextEventArgs
	internal class TextEventArgs
	{
		internal PatternMatcher TmpComment;
		internal FormReader Package;

		internal TextEventArgs(PatternMatcher values, FormReader reader)
		{
			TmpComment = values;
			Package = reader;
		}
	}
	#endregion
}
