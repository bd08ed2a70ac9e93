using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A list of items anchored to cells, with their attributes.
	/// </summary>
	internal class Sentiment140
	{
		internal TXlsxAttribute[] LeftMargins;

		/// <summary>
		/// Copies all the data from this instance to another one.
		/// </summary>
		/// <param name="Dest">The destination instance that will contain the new values.</param>
		/// <param name="Context"></param>
		internal void WriteLongFixed(Sentiment140 Dest, CoreTick Context)
		{
			// The attribute array is copied into a new array, so Dest does not share the array
			// object with this instance.
			if (this.LeftMargins != null)
			{
				Dest.LeftMargins = new TXlsxAttribute[LeftMargins.Length];
				Array.Copy(LeftMargins, 0, Dest.LeftMargins, 0, LeftMargins.Length);
			}

			Dest.CurrentPoly.Capacity = this.CurrentPoly.Capacity;
			// Each item is copied through its own method with Context, not added by reference.
			foreach (Shoppers r in CurrentPoly)
			{
				Dest.CurrentPoly.Add(r.zd7480610d65946399c495fd0e623823e(Context));
			}
		}


		/// <summary>
		/// Moves the items according to an insert or delete, and removes the ones that go out of the sheet.
		/// </summary>
		/// <param name="DeletedRange"></param>
		/// <param name="VerticalShift"></param>
		/// <param name="HorizontalShift"></param>
		/// <param name="Context"></param>
		internal void EvaluateAs(TXlsCellRange DeletedRange, int VerticalShift, int HorizontalShift, CoreTick Context)
		{
			// Walks backwards so that RemoveAt does not shift items that have not been visited
			// yet.
			for (int i = CountryRegion - 1; i >= 0; i--)
			{
				if ((VerticalShift < 0 || HorizontalShift < 0) && DeletedRange.Contains(CurrentPoly[i].LightColor.Row - 1, CurrentPoly[i].LightColor.Col - 1))
				{
					CurrentPoly.RemoveAt(i);
					continue;
				}

				CurrentPoly[i].z8e1e0c87eefd4d1595df3e8f1c5a86e0(DeletedRange, VerticalShift, HorizontalShift, Context);
				// Positions are 1-based, so a row or column of 0 or less means the item was moved
				// off the sheet and is dropped.
				if (CurrentPoly[i].LightColor.Row <= 0 || CurrentPoly[i].LightColor.Col <= 0)
				{
					CurrentPoly.RemoveAt(i);
				}
			}
		}


		internal void GetCurrentUser(TXlsCellRange RangeToShift, int VerticalShift, int HorizontalShift, CoreTick Context)
		{
			// Walks backwards for the same reason as in EvaluateAs: removing items while moving
			// forward would skip some.
			for (int i = CountryRegion - 1; i >= 0; i--)
			{
				CurrentPoly[i].z9da4672dcb40445db428c2b9146719f4(RangeToShift, VerticalShift, HorizontalShift, Context);
				if (CurrentPoly[i].LightColor.Row <= 0 || CurrentPoly[i].LightColor.Col <= 0)
				{
					CurrentPoly.RemoveAt(i);
				}
			}
		}

		internal int CountryRegion
		{
			get
			{
				return CurrentPoly.Count;
			}
		}

		/// <summary>
		/// The new item is already in the list when it is returned, so the caller fills it in
		/// place.
		/// </summary>
		public Shoppers MarkReachable()
		{
			Shoppers cf = new Shoppers();
			CurrentPoly.Add(cf);
			return cf;
		}

		internal readonly List<Shoppers> CurrentPoly = new List<Shoppers>();
	}
}
