/*
 * Holds text-box layout values: optional coordinates, vertical alignment, flags, an optional
 * number and a name. Equality and hashing depend on TimezoneEvent alone. PatchRawCode copies every
 * field into a new instance, and Storey turns the alignment into a small index.
 */
namespace FlexCel.Core
{
	internal class NameValue
	{
		//different from null if the row/column was set explicitly.

		internal TDrawingCoordinate? MarkMapRaw;
		/// <summary>
		/// These nullable coordinates stay null when the short constructor is used.
		/// </summary>
		internal TDrawingCoordinate? MaxRadix;
		internal TDrawingCoordinate? WhereCriteria;
		internal TDrawingCoordinate? HeaderProperty;

		internal TVFlxAlignment Photos;

		internal bool INTEGER;
		internal bool LastFrameSize;

		internal CV_LVARFLAGS EventStreamId;

		internal double? UnprotectThunk;

		internal string TimezoneEvent;
		public bool Spinner;
		public bool IsSingleton;

		public TTextVertOverflow Percentage;
		public TTextHorzOverflow MotionDataType;

		/// <summary>
		/// Sets only the overflow modes; all other fields keep their defaults of null, false or
		/// zero.
		/// </summary>
		internal NameValue(TTextVertOverflow IsImplicit, TTextHorzOverflow StaticName)
		{
			Percentage = IsImplicit;
			MotionDataType = StaticName;
		}

		internal NameValue(TDrawingCoordinate? Negotiate,
			TDrawingCoordinate? NamespaceToken,
			TDrawingCoordinate? MyProperty,
			TDrawingCoordinate? EventMinute,
			TVFlxAlignment LeafChildren,
			bool IsReuseSlot,
			bool QuoteChar,
			CV_LVARFLAGS UnknownSender,
			double? Categories,
			string NewRangeStop,
			bool IsLastPage,
			bool DateWithAllDay,
			TTextVertOverflow PrivateData,
			TTextHorzOverflow Rectangle
			)
		{
			MarkMapRaw = Negotiate;
			MaxRadix = NamespaceToken;
			WhereCriteria = MyProperty;
			HeaderProperty = EventMinute;

			Photos = LeafChildren;

			INTEGER = IsReuseSlot;
			LastFrameSize = QuoteChar;

			EventStreamId = UnknownSender;

			UnprotectThunk = Categories;
			TimezoneEvent = NewRangeStop;

			Spinner = IsLastPage;
			IsSingleton = DateWithAllDay;
			Percentage = PrivateData;
			MotionDataType = Rectangle;
		}

		public override bool Equals(object ThrowError)
		{
			NameValue nx = ThrowError as NameValue;
			if (nx == null) return false;

			// Only TimezoneEvent decides equality, so two instances with different layouts but the
			// same name are equal.
			return nx.TimezoneEvent == TimezoneEvent;
		}

		public override int GetHashCode()
		{
			// A null name hashes to 0, which matches Equals treating two null names as equal.
			if (TimezoneEvent == null) return 0;
			return TimezoneEvent.GetHashCode();
		}

		internal NameValue PatchRawCode()
		{
			return new NameValue(MarkMapRaw, MaxRadix, WhereCriteria, HeaderProperty, Photos, INTEGER, LastFrameSize, EventStreamId, UnprotectThunk, TimezoneEvent, Spinner, IsSingleton, Percentage, MotionDataType);
		}

		/// <summary>
		/// Gives a value from 0 to 5: the alignment index, plus 3 when INTEGER is set. For example,
		/// bottom with INTEGER set gives 2 + 3 = 5.
		/// </summary>
		public int Storey
		{
			get
			{
				int rowOffset = LParToken;
				if (INTEGER) rowOffset += 3;
				return rowOffset;
			}
		}

		//0 is top, 1 is center, 2 is bottom.
		private int LParToken
		{
			get
			{
				switch (Photos)
				{
					case TVFlxAlignment.top: return 0;
					case TVFlxAlignment.center: return 1;
					case TVFlxAlignment.bottom: return 2;
					// Any alignment other than top, center or bottom counts as top.
					default: return 0;
				}
			}
		}

	}
}
