/*
 * Declares a Model5 subclass that adds no members of its own.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	internal class Sample: Model5
	{
		/// <summary>
		/// Both arguments go unchanged to the base constructor.
		/// </summary>
		internal Sample(int RowCount, byte[] RevealPass): base(RowCount, RevealPass)
		{
		}

		
	}
}
