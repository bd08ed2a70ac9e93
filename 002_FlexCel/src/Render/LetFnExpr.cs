/*
 * LetFnExpr holds a data label's state during chart layout; JoinType groups numbers with a
 * rectangle and style values. CsvHeaderTest copies a label so the copy can be edited apart from
 * the original. It copies the data label, line options and JoinType, while the two axis references
 * stay shared.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class LetFnExpr
	{
		internal ProcSym32 Reordering;
		internal TDataLabel ConfirmNo;
		internal double ModeKindImpl;
		internal bool D2sLookupX;
		[Borrower]
		internal ChartLineOptions LoginName;
		internal StoreColor Drawing;
		internal SimpleQuantity WebSocketFunc;
		internal double UserOnly;
		internal double WwwForm;
		internal TPointF CallvirtSetter;
		internal TUIRectangle RemoveOn;
		internal bool PositiveTab;
		internal int Family;
		[Borrower]
		internal FloatAuto RegisterLink;
		[Borrower]
		internal FloatAuto Partials;
		internal JoinType AdhocOutliner;


		/// <summary>
		/// Starts with the rectangle wrapped in a ProcSym32 with both flags false, plus default
		/// color and quantity values.
		/// </summary>
		internal LetFnExpr(TUIRectangle rect, TDataLabel dataLabel, double value, bool flag, ChartLineOptions lineOptions)
		{
			Reordering = new ProcSym32(rect);
			ConfirmNo = dataLabel;
			ModeKindImpl = value;
			Drawing = StoreColor.AssemblyRefOS;
			WebSocketFunc = SimpleQuantity.Define;
			D2sLookupX = flag;
			LoginName = lineOptions;
		}

		public LetFnExpr CsvHeaderTest()
		{
			LetFnExpr ps = (LetFnExpr)this.MemberwiseClone();
			if (ConfirmNo != null) ps.ConfirmNo = (TDataLabel)ConfirmNo.Clone();
			if (LoginName != null) ps.LoginName = (ChartLineOptions)LoginName.Clone();
			if (AdhocOutliner != null) ps.AdhocOutliner = AdhocOutliner.WriteIntPtr();
			return ps;
		}
	}

	internal class JoinType
	{
		internal double ConditionRole;
		internal double FindNearbyUrl;
		internal double Time24Hour;
		internal double JobgroupField;
		internal double WithSource;
		internal TUIRectangle TwitterReaders;
		internal StoreColor LinePosition;
		internal SimpleQuantity ByRefSym;
		internal double TailableCursor;
		internal double MeasureTime;


		/// <summary>
		/// Arguments map out of declaration order: the first two go to FindNearbyUrl and
		/// Time24Hour, and the third goes to ConditionRole.
		/// </summary>
		public JoinType(double first, double second, double third, double fourth, double fifth)
		{
			FindNearbyUrl = first;
			Time24Hour = second;
			ConditionRole = third;
			JobgroupField = fourth;
			WithSource = fifth;
		}

		public JoinType WriteIntPtr()
		{            
            return (JoinType)this.MemberwiseClone();
        }

		
	}
}
