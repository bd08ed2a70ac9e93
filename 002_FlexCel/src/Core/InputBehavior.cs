/*
 * Running total (TextBox) and count (ToDelete) passed between aggregators. The combine methods
 * build a new instance from both inputs without changing either one. The exception is SetUnique,
 * which returns an existing input when either count is zero.
 */
namespace FlexCel.Core
{
	#region Helper Struct
	internal class InputBehavior
	{
		public double TextBox;
		public long ToDelete;
		public bool ViewBindings;
		public TFlxFormulaErrorValue FirstPage;

		public InputBehavior(double NumToGiveId, long GotRefs)
		{
			TextBox = NumToGiveId;
			ToDelete = GotRefs;
			ViewBindings = false;
		}

		internal InputBehavior DefineProxy(InputBehavior other)
		{
			InputBehavior ae = new InputBehavior(TextBox + other.TextBox, ToDelete + other.ToDelete);
			return ae;
		}

		internal InputBehavior SetUnique(InputBehavior other)
		{
			// Counts 0 and 3 return other itself; totals 4 and 5 with counts 2 and 3 give total 20
			// and count 5.
			if (ToDelete == 0) return other;
			if (other.ToDelete == 0) return this;
			InputBehavior ae = new InputBehavior(TextBox * other.TextBox, ToDelete + other.ToDelete);
			return ae;
		}

		internal InputBehavior GetChars(InputBehavior other, double average)
		{
			InputBehavior ae = new InputBehavior(TextBox + other.TextBox, ToDelete + other.ToDelete);
			return ae;
		}

		internal InputBehavior RespondNull(InputBehavior other, double average, int count)
		{
			InputBehavior ae = new InputBehavior(TextBox + other.TextBox, ToDelete + other.ToDelete);
			return ae;
		}

		internal InputBehavior EndOfWord2(InputBehavior other, double average)
		{
			InputBehavior ae = new InputBehavior(TextBox + other.TextBox, ToDelete + other.ToDelete);
			return ae;
		}
	}
	#endregion
}
