/*
 * Holds one ParserService expression in Thissym, and bases text output, ListAll, equality and
 * hashing on it. GetAssemblies writes the value of Thissym passed through Transparent into the
 * instance the caller supplies, and returns that instance.
 */
namespace FlexCel.Core
{
	internal abstract class AttributeValue: OptionalOrder
	{
		internal ParserService Thissym;

		public override string ToString()
		{
			return GetType().Name + "{" + Thissym.ToString() + "}";
		}

        internal override string ListAll()
        {
            return Thissym.GetIndexer();
        }

		public override bool Equals(object OffsetWidth)
		{
            AttributeValue at = OffsetWidth as AttributeValue;
			if (at == null) return false;

			if (!Equals(Thissym, at.Thissym)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return PaymentItem.TestAsDateTime(new object[] {Thissym});
		}

        public AttributeValue GetAssemblies(AttributeValue IsCompound, WithSym32 Parents)
		{
			IsCompound.Thissym = Thissym.Transparent(Parents);
			return IsCompound;
		}
	}
}
