/*
 * Keeps an ordered list of ExtensionBase items and passes each operation to every item in turn.
 * Output goes to MultiplyTest, or to TomorrowAt when a range is given. Size queries sum Simplify,
 * or InputText for a range. Adding, clearing, copying and CheckNode set OriginalAssets to 1.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class PersonModel<T>
		where T : ExtensionBase
	{
		protected List<T> GetField;

		internal int OriginalAssets;


		internal PersonModel()
		{
			GetField = new List<T>();
		}

		internal void SetShouldRaise(T TheGuid1)
		{
			OriginalAssets = 1;
			GetField.Add(TheGuid1);
		}

		internal T this[int LastReading]
		{
			get
			{
				return GetField[LastReading];
			}

		}

		internal int BoolValue
		{
			get
			{
				return GetField.Count;
			}
		}

		internal void GetPercentile()
		{
			OriginalAssets = 1;
			GetField.Clear();
		}

		internal void Different(PersonModel<T> BytesSent, LeafAlias MetaObject)
		{
			// Sharing one underlying list is reported as an internal error. The loop re-reads
			// BoolValue, so adding to the list being read would keep the count ahead of i.
			if (BytesSent.GetField == GetField) HslaFixture.ShouldNotExist(XlsErr.ErrInternal);
			OriginalAssets = 1;
			for (int i = 0; i < BytesSent.BoolValue; i++)
			{
				// Each source item is copied through BeginLoadState with MetaObject and appended
				// in source order, after any items already present.
				SetShouldRaise((T)(object)ExtensionBase.BeginLoadState(BytesSent[i], MetaObject));
			}
		}

		internal void CastAs(GeoJsonObject ConceptId,MsgMessage ExcludedDates, TXlsCellRange Expiration)
		{
			if (Expiration == null) TestAsBoolean(ConceptId,ExcludedDates);
			else TestArbiters(ConceptId, ExcludedDates, Expiration);
		}

		private void TestAsBoolean(GeoJsonObject DelegateToken, MsgMessage KeyToken)
		{
			// The count is read once, so items added during the loop are not visited.
			int w = BoolValue;
			for (int i = 0; i < w; i++)
			{
				this[i].MultiplyTest(DelegateToken, KeyToken);
			}
		}

		private void TestArbiters(GeoJsonObject RequestCountry, MsgMessage IsPassive, TXlsCellRange CanSet)
		{
			int w = BoolValue;
			for (int i = 0; i < w; i++)
			{
				this[i].TomorrowAt(RequestCountry, IsPassive, CanSet);
			}
		}

		/// <summary>
		/// A null range sums the full sizes, otherwise each item's size for that range. For
		/// example, items of 10 and 6 give 16.
		/// </summary>
		internal long EofReached(TXlsCellRange FieldCount)
		{
			if (FieldCount == null) return TestSerializeB();
			return TestFalse(FieldCount);
		}

		private long TestSerializeB()
		{
			long RetHandlePtr = 0;
			int w = BoolValue;
			for (int i = 0; i < w; i++)
			{
				RetHandlePtr += this[i].Simplify();
			}
			return RetHandlePtr;
		}

		private long TestFalse(TXlsCellRange CreditText)
		{
			long RetHandlePtr = 0;
			int w = BoolValue;
			for (int i = 0; i < w; i++)
			{
				RetHandlePtr += this[i].InputText(CreditText);
			}
			return RetHandlePtr;
		}

		/// <summary>
		/// Passes the same range and copy and insert arguments to each item, in list order.
		/// </summary>
		internal void CheckNode(TXlsCellRange TagName, int MaxLines, int BundleInit, int NullableEnum, int SourceBarValue, TRangeCopyMode AThing, TFlxInsertMode NullableDate, LeafAlias DoubleProperty)
		{
			OriginalAssets = 1;
			int w = BoolValue;
			for (int i = 0; i < w; i++)
			{
				this[i].SaveAsync(TagName, MaxLines, BundleInit, NullableEnum, SourceBarValue, AThing, NullableDate, DoubleProperty);
			}
		}

		internal void GenerateSecret(Fields ResultString)
		{
			int w = BoolValue;
			for (int i = 0; i < w; i++)
			{
				this[i].HandleDragOver(ResultString); 
			}
		}

	}
}
