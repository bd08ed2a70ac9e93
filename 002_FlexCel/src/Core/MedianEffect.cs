/*
 * Extends AttributeValue with a second expression, Matchers, which text output, ListAll, equality
 * and hashing all include. ApplyBindings is the two-expression form of GetAssemblies: it writes
 * both transformed values into the given instance and returns it.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Base class for modifiers with two expressions.
	/// </summary>
	internal abstract class MedianEffect : AttributeValue
	{
		internal ParserService Matchers;

		public override string ToString()
		{
			// Needs both Thissym and Matchers to be non-null.
			return GetType().Name + "{"+ Thissym.ToString() + ", " + Matchers.ToString() +"}";		
		}

        internal override string ListAll()
        {
            return base.ListAll() + " " + Matchers.GetIndexer();
        }

		public override bool Equals(object IsAsync)
		{
			MedianEffect mr = IsAsync as MedianEffect;
			if (mr == null) return false;

			if (!Equals(Thissym, mr.Thissym)) return false;
			if (!Equals(Matchers, mr.Matchers)) return false;
			return true;
		}

		public override int GetHashCode()
		{
            return PaymentItem.TestAsDateTime(new object[] {Thissym, Matchers});
		}

        public MedianEffect ApplyBindings(MedianEffect NativeColor, WithSym32 CurrentTool)
		{
			NativeColor.Thissym = Thissym.Transparent(CurrentTool);
			NativeColor.Matchers = Matchers.Transparent(CurrentTool);
			return NativeColor;
		}
	}
}
