using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	///<summary>
	///Represents a dictionary of cell values keyed by rich strings.
	///</summary>
	internal class OutputBehavior: Dictionary<TRichString,TOneCellValue> , IDisposable
	{
		
		#region IDisposable Members
		
		///<summary>
		/// Releases the cell values held in the dictionary.
		///</summary>
		public void Dispose()
		{
			// Releases the values only; the rich-string keys are left as they are.
			foreach (TOneCellValue o in Values)
			{
				if (o != null) o.Dispose();
			}
			GC.SuppressFinalize(this);
		}

		#endregion

	}
}
