/*
 * Maps rich strings to cell values; Dispose disposes each non-null value but leaves the entries in
 * the dictionary.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class FieldProps : Dictionary<TRichString, TOneCellValue>, IDisposable
	{
		#region IDisposable Members

		public void Dispose()
		{
			foreach (TOneCellValue aCc in Values)
			{
				if (aCc != null) aCc.Dispose();
			}
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
