using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Stores MergedStyles and their corresponding cellFormats (toutput)
	/// </summary>
	internal class ScrollBox: Dictionary<TRichString, TOneCellValue>, IDisposable
	{
		#region IDisposable Members

		/// <summary>
		/// Disposes every cached cell value; the keys are left alone and the dictionary is not
		/// cleared.
		/// </summary>
		public void Dispose()
		{
			foreach(TOneCellValue c in this.Values)
			{
				if (c != null) c.Dispose();
			}
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
