/*
 * Numeric constant operand wrapping a double. SetCulture returns it whatever its arguments are.
 * ToString and ListAll format it with the invariant culture, so 1.5 prints as "1.5" under any
 * locale. Equality goes through object.Equals on the doubles, so two NaN values count as equal.
 * TestBookmark returns a new instance with the same value.
 */
using System;
using System.Globalization;

namespace FlexCel.Core
{
	internal class MockObj: OptionalOrder
	{
		private readonly double BlueLevels;

		internal MockObj(double ElseToken)
		{
			BlueLevels = ElseToken;
		}

        protected override double SetCulture(int DefaultPoint, TDrawingRelativeRect IntoIdentifier, Guid ManagedType)
		{
			return BlueLevels;
		}

        public double IndexCount { get { return BlueLevels; } }
		public override string ToString()
		{
			return BlueLevels.ToString(CultureInfo.InvariantCulture);
		}

        internal override string CreateLogEvent()
        {
            return "val";
        }
		
        internal override string ListAll()
		{
			return Convert.ToString(BlueLevels, CultureInfo.InvariantCulture);
		}

		public override bool Equals(object LastKey)
		{
			MockObj dv = LastKey as MockObj;
			if (dv == null) return false;

			if (!Equals(BlueLevels, dv.BlueLevels)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return PaymentItem.TestAsDateTime(new object[] {BlueLevels});
		}
		public override OptionalOrder TestBookmark(WithSym32 HasArglist)
		{
			return new MockObj(BlueLevels);
		}
	}
}
