/*
 * Holds two arrays of cell values and an int, and disposing it disposes every non-null element in
 * both arrays.
 */
using System;

namespace FlexCel.Report
{
	internal class FieldsWrapper : IDisposable 
	{
		internal TOneCellValue[] LetSym;
		internal int ExecuteId;
		internal TOneCellValue[] Modulo;

		#region IDisposable Members
		public void Dispose() 
		{
			// Either array may be null, and null slots are skipped.
			if (LetSym != null)
				foreach (TOneCellValue f in LetSym)
				{
					if (f != null) f.Dispose();
				}

            if (Modulo != null)
                foreach (TOneCellValue f in Modulo)
                {
                    if (f != null) f.Dispose();
                }

			GC.SuppressFinalize(this);
		}
		#endregion

	}
}
