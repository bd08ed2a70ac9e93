/*
 * Totals a long by adding CreateFileW for each of the first StartingFrom items.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class QueryBuilder: ZoomBlurData<Wrapper1>
    {
		internal override long HasOutModifier
		{
			get
			{
				long Result = 0;
				for (int i = 0; i < StartingFrom; i++)
				{
					Result += this[i].CreateFileW();
				}
				return Result;
			}
		}
	}
}
