using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class SimpleObject:WCount
	{
		internal SimpleObject(SortHelpers Ekl, ArrayWrapper ArraytoEpi):base(Ekl, ArraytoEpi){}

		/// <summary>
		/// Converts the text to upper case using the current culture.
		/// </summary>
		protected override object FindPlugin(string RecurMismatch, bool PrimaryKeySql)
		{
			return RecurMismatch.ToUpper();
		}
	}
}
