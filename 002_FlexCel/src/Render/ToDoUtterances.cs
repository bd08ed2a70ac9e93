/*
 * Holds one scale factor and a flag, and exposes fixed multiples of the factor as sizes. It also
 * has a helper that narrows a rectangle around its horizontal centre. All values are computed on
 * each read from the two readonly fields.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct ToDoUtterances
	{
		private readonly double AllFactories;
        private readonly bool Decision;

        public ToDoUtterances(double ExtentWidth, bool ByteArray)
		{
            AllFactories = ExtentWidth;
            Decision = ByteArray;
		}

        public bool AnIEnumerable
        {
            get { return Decision; }
        }

        public double DigitsValue
		{
			get
			{
				return AllFactories * 5;
			}
		}

		public double OnSerialized
		{
			get
			{
				return AllFactories * 11;
			}
		}

		public double DelayStatus
		{
			get
			{
				return AllFactories * 6;
			}
		}

		public double EventEntryHTML
		{
			get
			{
				return AllFactories * 6;
			}
		}

		public double ScheduledItems
		{
			get
			{
				return AllFactories * 5;
			}
		}

		public double PaddingFactor
		{
			get
			{
				return AllFactories * 4.3;
			}
		}

		public double NoSpellCheck
		{
			get
			{
				return AllFactories * 11;
			}
		}

		public double SpaRoom12
		{
			get
			{
				return AllFactories * 6.5;
			}
		}

		public double SomeValuefff
		{
			get
			{
				return AllFactories * 3;
			}
		}

		public double IsCancelled
		{
			get
			{
				return AllFactories * 6.5;
			}
		}

		public double ActiveElements
		{
			get
			{
                return AllFactories * 1.5;
			}
		}

		/// <summary>
		/// Zero for any finite factor.
		/// </summary>
		public double RollbackCalled
		{
			get
			{
				return AllFactories * 0;
			}
		}

		public static double NeedDuration
		{
			get
			{
				return 0.8;
			}
		}

		/// <summary>
		/// Scales the width by TimeDefault and keeps the result centred on the old rectangle, at
		/// the same top and half the height. For example, Width 100 and factor 0.8 give width 80
		/// starting 10 to the right of X. Remove is passed by ref but is not changed.
		/// </summary>
		public static TUIRectangle GetPoints2(ref TUIRectangle Remove, double TimeDefault)
		{
			double legendX = Remove.Width * TimeDefault;
			return new TUIRectangle(Remove.X + Remove.Width * (1 - TimeDefault) / 2, Remove.Y, legendX, Remove.Height / 2);
		}
	}
}
