using System.Collections;
using System.Collections.Generic;
#if (MONOTOUCH || MONODROID)
using FlxColType = FlexCel.Core.TClassicColDictionary;
using FlexCel.MonoTouch;
#else
using FlxColType = System.Collections.Generic.SortedList<int, FlexCel.Core.TColInfo>;
#endif



namespace FlexCel.Report
{
	internal class Conical: IEnumerable, IEnumerable<SeatQuantity>
	{
		List<SeatQuantity> nIteration;
		int nCallLocation;
		
		internal Conical()
		{
			nIteration = new List<SeatQuantity>();
			nCallLocation = 0;
		}

		internal void GetRecipient(SeatQuantity IsMacro)
		{
			nIteration.Add(IsMacro.DoBulkInsert());
		}

		internal void EmitCall(int DataPath, int UnsavedValue)
		{
			int Count = nIteration.Count;
			for (int i = nCallLocation; i < Count; i ++)
			{
				nIteration[i].TestUtcNow(DataPath, UnsavedValue);
			}
			nCallLocation = Count;
		}

		#region IEnumberable Members

		public IEnumerator GetEnumerator()
		{
			return nIteration.GetEnumerator();
		}

		#endregion

		#region IEnumerable<SeatQuantity> Members

		IEnumerator<SeatQuantity> IEnumerable<SeatQuantity>.GetEnumerator()
		{
			return nIteration.GetEnumerator();
		}

		#endregion
	}

}
