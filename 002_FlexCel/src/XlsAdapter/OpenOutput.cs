/*
 * Names two integer values, 0 and 1, in a small enum.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal enum OpenOutput
	{
		AzureOptions = 0,
		FoundIssues = 1
    }
}
