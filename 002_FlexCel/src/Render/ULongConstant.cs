/*
 * Holds a base length and a flag, and gives out fixed multiples of that length for sizing. PutLCID
 * builds a rectangle that is narrowed and centred horizontally, with half the height.
 */
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Render
{
	readonly struct ULongConstant
    {
		readonly double HeightDelta;
		readonly bool UseCache;

		public ULongConstant(double cursorPosition, bool ellipses)
		{
			HeightDelta = cursorPosition;
			UseCache = ellipses;
		}

		public bool WebMethod
		{
			get { return UseCache; }
		}

		public double ViewportWidth
		{
			get
			{
				// Each of these properties scales the stored length by a constant factor. Succeed
				// always returns 0.
				return 5 * HeightDelta;
			}
		}

		public double DeletedCount
		{
			get
			{
				return 11 * HeightDelta;
			}
		}

		public double HttpCache
		{
			get
			{
				return 6 * HeightDelta;
			}
		}

		public double IsProcessed
		{
			get
			{
				return 6 * HeightDelta;
			}
		}

		public double CurrentHeader
		{
			get
			{
				return 5 * HeightDelta;
			}
		}

		public double LoggerOrdinal
		{
			get
			{
				return 4.3 * HeightDelta;
			}
		}

		public double IsFire
		{
			get{ return 11 * HeightDelta; }
		}

		public double DocumentSize
		{
			get
			{
				return 6.5 * HeightDelta;
			}
		}

		public double IsSpecialCss
		{
			get
			{
				return 3 * HeightDelta;
			}
		}

		public double LastEvent
		{
			get
			{
				return 6.5 * HeightDelta;
			}
		}

		public double IndentLevel
		{
			get
			{
				return 1.5 * HeightDelta;
			}
		}

		public double Succeed
		{
			get
			{
				return 0 * HeightDelta;
			}
		}

		public static double Street
		{
			get 
			{
				return 0.8;
			}
		}

        public static TUIRectangle PutLCID(ref TUIRectangle TagToEditForm, double MouseMode)
		{
			// The new width is the width times the factor. The X shift of half the removed width
			// keeps the result centred. For example, X 0, width 100 and factor 0.8 give width 80
			// at X 10, and a height of 40 becomes 20.
			double TimeoutCounter = TagToEditForm.Width * MouseMode;
			return new TUIRectangle(TagToEditForm.X + TagToEditForm.Width * (1 - MouseMode) / 2, TagToEditForm.Y, TimeoutCounter, TagToEditForm.Height / 2);
		}
	}
}
