namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds a reference value plus a byte array and a TContinueRecord; the subclasses below only pass
	/// these on.
	/// </summary>
	internal class TChartDataRecord: TChartRecord
	{
		internal TChartDataRecord(int displayRangeReference, byte[] stateField, TContinueRecord doNotAllow): base(displayRangeReference)
		{
			RecordData = stateField;
			NextContinue = doNotAllow;
		}

		/// <summary>
		/// The child records (SubExpr), under the name the text and legend records (RootDialog,
		/// MyControl) read them by; null when the record has none.
		/// </summary>
		internal FooLayout FormatRead
		{
			get { return SubExpr; }
		}

		/// <summary>
		/// The index of the last child record of type T, or -1 when there is none.
		/// </summary>
		internal int TryInsertData<T>() where T : TChartRecord
		{
			if (SubExpr == null) return -1;
			return SubExpr.ShortAndInt<T>();
		}

		/// <summary>
		/// The child records of type T, in the order of the list; an empty list when there are none.
		/// </summary>
		internal System.Collections.Generic.List<T> SortDescending<T>() where T : TChartRecord
		{
			if (SubExpr == null) return new System.Collections.Generic.List<T>();
			return SubExpr.ToStreamHead<T>();
		}
	}
	
	internal class FormHelper: TChartDataRecord
	{
		internal FormHelper(int displayRangeReference, byte[] stateField, TContinueRecord doNotAllow): base(displayRangeReference, stateField, doNotAllow)
		{
		}
	}
	
	internal class AllowRole: TChartDataRecord
	{
		internal AllowRole(int displayRangeReference, byte[] stateField, TContinueRecord mustWorkPool): base(displayRangeReference, stateField, mustWorkPool)
		{
		}
	}
	
	/// <summary>
	/// WrongArgType reads GenericEnum(4), the same call as MemberAccessor.ViewKind; only the name
	/// differs.
	/// </summary>
	internal class Scanline: TChartDataRecord
	{
		internal Scanline(int displayRangeReference, byte[] stateField, TContinueRecord stackOverflowError): base(displayRangeReference, stateField, stackOverflowError)
		{
		}
		internal int WrongArgType
		{
			get
			{
				return GenericEnum(4);
			}
		}
	}
	
	internal class MemberAccessor: TChartDataRecord
	{
		internal MemberAccessor(int displayRangeReference, byte[] stateField, TContinueRecord activeView): base(displayRangeReference, stateField, activeView)
		{
		}
		/// <summary>
		/// Same GenericEnum(4) read as Scanline.WrongArgType.
		/// </summary>
		internal int ViewKind
		{
			get
			{
				return GenericEnum(4);
			}
		}
	}
}
