/*
 * Holds four optional ParserService values and compares and hashes by all four. CompileBlock
 * returns a new FilterInput in which each non-null value is passed through Transparent and each
 * null one stays null.
 */
namespace FlexCel.Core
{
	internal class FilterInput: PragmaCmd
	{
		internal ParserService ChildModels;

		internal ParserService Offsets;

		internal ParserService GetterBuilder;

		internal ParserService PerTrial;

		internal FilterInput()
		{
			// Setting Prepared in the constructor means copies made by CompileBlock carry it too.
			Prepared = SortedTable.ReturnTo;
		}

		/// <summary>
		/// The static Equals treats two null fields as equal, so unset values still compare.
		/// </summary>
		public override bool Equals(object ForeignKeysSql)
		{
			FilterInput ib = ForeignKeysSql as FilterInput;
			if (ib == null) return false;

			if (!Equals(ChildModels, ib.ChildModels)) return false;
			if (!Equals(Offsets, ib.Offsets)) return false;

			if (!Equals(GetterBuilder , ib.GetterBuilder)) return false;
			if (!Equals(PerTrial, ib.PerTrial)) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return PaymentItem.TestAsDateTime(new object[] {ChildModels, Offsets, GetterBuilder, PerTrial});
		}

        public override PragmaCmd CompileBlock(WithSym32 BookPrice)
		{
			FilterInput ret = new FilterInput();
			if (ChildModels != null)
			{
				ret.ChildModels = ChildModels.Transparent(BookPrice);
			}
			if (Offsets != null)
			{
				ret.Offsets = Offsets.Transparent(BookPrice);
			}

			if (GetterBuilder != null)
			{
				ret.GetterBuilder = GetterBuilder.Transparent(BookPrice);
			}
			if (PerTrial != null)
			{
				ret.PerTrial = PerTrial.Transparent(BookPrice);
			}
			return ret;
		}
	}
}
