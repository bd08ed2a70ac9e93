/*
 * Immutable value that pairs a byte array with six numbers, summed two at a time by two
 * properties.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct LogDelegate
	{
		public readonly byte[] BookRestaurant;
		public readonly double NoStartDate;
		public readonly double SignInPrompt;
		public readonly double NumRounds;
		public readonly double CalendarAPI;
		public readonly double IsPersistent;
		public readonly double TableCount;

        /// <summary>
        /// Only NumRounds is set; the other numbers stay 0.
        /// </summary>
        public LogDelegate(byte[] Data, double Value)
		{
			BookRestaurant = Data;
			NoStartDate = 0;
			SignInPrompt = 0;
			NumRounds = Value;
			CalendarAPI = 0;
			IsPersistent = 0;
            TableCount = 0;
		}

		public LogDelegate(byte[] Data, double Value1, double Value2, double Value3, double Value4, double Value5, double Value6)
		{
			BookRestaurant = Data;
			NoStartDate = Value1;
			SignInPrompt = Value2;
			NumRounds = Value3;
			CalendarAPI = Value4;
            IsPersistent = Value5;
            TableCount = Value6;
		}

        /// <summary>
        /// Sum of NumRounds and CalendarAPI; e.g. 2 and 3 give 5.
        /// </summary>
        public double EventTypes { get { return NumRounds + CalendarAPI; } }
        /// <summary>
        /// Likewise adds IsPersistent and TableCount.
        /// </summary>
        public double IsDefType { get { return IsPersistent + TableCount; } }
	}
}
