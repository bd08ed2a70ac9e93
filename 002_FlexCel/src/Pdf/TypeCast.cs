/*
 * Fixed array of Tokens groups built by EditableTail. OptionSet reads 0 before that call, and the
 * indexer adds no range check of its own.
 */
namespace FlexCel.Pdf
{
	internal class TypeCast
{
		private Tokens[] BaseRuleSet;

		public void EditableTail(int BirthdayDT)
		{
			BaseRuleSet = new Tokens[BirthdayDT];
			for (int i = 0; i < BirthdayDT; i++)
				BaseRuleSet[i] = new Tokens();
		}

		public int OptionSet
		{
			get
			{
				if (BaseRuleSet == null)
					return 0;

				return BaseRuleSet.Length;
			}
		}

		public Tokens this[int IsFixedSize]
		{
			get
			{
				return BaseRuleSet[IsFixedSize];
			}
		}
    }
}
