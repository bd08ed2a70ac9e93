/*
 * Holds two arrays of cell values and a count; disposing it disposes every non-null element of
 * both arrays, and either array may be null.
 */
using System;

namespace FlexCel.Report
{
	internal class EventA: IDisposable
	{
		#region IDisposable Members
		internal TOneCellValue[] LastUpdated;
		internal int Figures;
		internal TOneCellValue[] ReceivingSpeed;

		public void Dispose()
		{
			if (LastUpdated != null)
				for(int i = 0; i < LastUpdated.Length; i++) if (LastUpdated[i] != null) LastUpdated[i].Dispose();
			
			if (ReceivingSpeed != null)
				for(int i = 0; i < ReceivingSpeed.Length; i++) if (ReceivingSpeed[i] != null) ReceivingSpeed[i].Dispose();

			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
