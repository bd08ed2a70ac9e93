/*
 * Generic list of GeneralAdorner items, exposed as SeatInfoId; ColorFunction builds on it.
 * IsUnbound, CreatePrepared, OnStartAsync and WriteMinKey each pass their arguments to the
 * matching method of every non-null item, in list order. IntRangeTest copies the items into
 * another list.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	#region ArgumentMetadataGroup
	internal class JTokenType<K, T> where K: FindAllByTask where T: GeneralAdorner<K>
	{
		private readonly List<T> DefaultBlendOp;
		internal JTokenType()
		{
			DefaultBlendOp = new List<T>();
		}

		internal List<T> SeatInfoId
		{
			get { return DefaultBlendOp; }
		}

		internal void IsUnbound(FlexCel.Core.TXlsCellRange IsCompound, int Wanted, int Geolocation, MvxImageCache PackageId)
			
		{
			// Null items are skipped here and in the other forwarding loops, so a list holding
			// nulls from IntRangeTest can still be walked.
			for (int i = 0; i < SeatInfoId.Count; i++)
			{
				T am = SeatInfoId[i];
				if (am == null) continue;

				am.MapWithRemap2(IsCompound, Wanted, Geolocation, PackageId);
			}
		}

		internal void CreatePrepared(FlexCel.Core.TXlsCellRange Component2, int Sensitive, int IsUnpausing, MvxImageCache CellEditor)
		
		{
			for (int i = 0; i < SeatInfoId.Count; i++)
			{
				T am = SeatInfoId[i];
				if (am == null) continue;

				am.AddParent(Component2, Sensitive, IsUnpausing, CellEditor);
			}
		}

		internal void OnStartAsync(string FauxPrefixPath, string EmployeeId)
		{
			for (int i = 0; i < SeatInfoId.Count; i++)
			{
				T am = SeatInfoId[i];
				if (am == null) continue;

				am.VisitMember(FauxPrefixPath, EmployeeId);
			}
		}

		/// <summary>
		/// Appends deep copies of every element to the target list; null entries are copied as
		/// null.
		/// </summary>
		internal virtual void IntRangeTest(JTokenType<K, T> SubString, MvxImageCache DateTime2)
		{
			for (int i = 0; i < DefaultBlendOp.Count; i++)
			{
				// Each copy comes from InsertMany; the cast to T fails at run time if InsertMany
				// returns some other type.
				SubString.DefaultBlendOp.Add(DefaultBlendOp[i] == null ? default(T) : (T)DefaultBlendOp[i].InsertMany(DateTime2));
			}

		}

		internal void WriteMinKey(int BaseText, int NodeView, GcStats JsonConvert)
			
		{
			for (int i = 0; i < SeatInfoId.Count; i++)
			{
				T am = SeatInfoId[i];
				if (am == null) continue;

				am.CreateIterator(BaseText, NodeView, JsonConvert);
			}
		}
	}
	#endregion ArgumentMetadataGroup
}
