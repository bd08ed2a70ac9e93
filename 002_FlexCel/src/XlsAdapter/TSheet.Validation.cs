using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract partial class TSheet
	{
		/// <summary>
		/// Data validation rules of the sheet.
		/// </summary>
		internal readonly DataValidationList NoTitle = new DataValidationList();
	}
}
