/*
 * Holds a DataView together with a row view and a stored key array, and can check whether a given
 * key array matches the stored one. Dispose releases the view.
 */
using System;
using System.Data;
using FlexCel.Core;
using System.ComponentModel.Design;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;

namespace FlexCel.Report
{
	internal class HtmlOptions: IDisposable
	{
		internal DataView DateTimeRange;
		internal DataRowView Anonymous = null;
		internal object[] IsStruct = null;

		internal HtmlOptions(DataView IsInt64)
		{
			DateTimeRange = IsInt64;
		}

		internal bool ConvertFinally(object[] TimeFormatDay)
		{
			// With no stored key there is nothing to match.
			if (IsStruct == null) return false;
			if (TimeFormatDay == null || IsStruct.Length != TimeFormatDay.Length) return false;

			for (int i = 0; i < IsStruct.Length; i++)
			{
				// A null element matches only a null element in the same slot.
				if (IsStruct[i] == null)
				{
					if (TimeFormatDay[i] != null) return false;
					continue;
				}
				if (!(IsStruct[i].Equals(TimeFormatDay[i]))) return false;
			}

			return true;
		}


		#region IDisposable Members

		public void Dispose()
		{
			// The field is cleared afterwards, so calling Dispose again skips the view.
			if (DateTimeRange != null) ((IDisposable)DateTimeRange).Dispose();
			DateTimeRange = null;

			 GC.SuppressFinalize(this);
		}
		#endregion
	}
}
