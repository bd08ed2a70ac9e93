/*
 * SubBarr subclass created with the Radar chart type, whose list of ConventionBase items is
 * created on the first add; its overrides copy, count, append to, remove from and index into that
 * list.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	internal class CallStackPanel : SubBarr
	{
		public CallStackPanel() : base(TChartType.Radar){}

		internal Model6 DoWhile;
		internal bool StatementStart;
		internal ListHelper<ConventionBase> ComErrorMask;		

		/// <summary>
		/// Copies base state through Magnitude, then the two fields, and gives the copy its own
		/// list built by RemoveGotos.
		/// </summary>
		public CallStackPanel Extends()
		{
			var a = new CallStackPanel();
			Magnitude(a);
			a.DoWhile = DoWhile;
			a.StatementStart = StatementStart;
			if (ComErrorMask != null) a.ComErrorMask = ComErrorMask.RemoveGotos();

			return a;
		}


		public override InputModel2 ReadParameter()
		{
			return Extends();
		}

		public override int CheckDateTime()
		{
			if (ComErrorMask == null) return 0;
			return ComErrorMask.QualifiedName;
		}

		public override void AddRange()
		{
			if (ComErrorMask == null) ComErrorMask = new ListHelper<ConventionBase>();
			ComErrorMask.OffsetPolygons(new ConventionBase());
		}

		/// <summary>
		/// Removes the item at the given index only when the index is below the count; with three
		/// items, index 2 removes the last one and index 3 does nothing.
		/// </summary>
		public override void Unless(int CurrentIndent)
		{
			if (ComErrorMask == null) return;
			if (ComErrorMask.QualifiedName > CurrentIndent) ComErrorMask.GetLocals(CurrentIndent);
		}

		public override DiscardedSym TestMethodName(int Surname)
		{
			return ComErrorMask[Surname];
		}

	}


}
