/*
 * Holds a stock-chart item (its base is built with TChartType.Stock) whose sub-entries live in the
 * BottomPt list, which is created on first need. AddOnce duplicates the instance after handing it
 * to the inherited GetEntry. The PreOrder, RedirectAction, SetRowCells and CtorCountZero overrides
 * read, extend, shorten and index that list.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class PropertyGetter : MyBitVector
	{
		internal Installation<IsTypeFunction> BottomPt;

        internal TObjectProperties PortCount;
        internal TObjectProperties LogicNot;
        internal Traced ScriptPacks;

        public PropertyGetter()
            : base(TChartType.Stock)
        {
        }

        public PropertyGetter AddOnce()
        {
            PropertyGetter RS = new PropertyGetter();
            GetEntry(RS);

            if (BottomPt != null) RS.BottomPt = BottomPt.SubscribeCore();
            if (PortCount != null) RS.PortCount = (TObjectProperties)PortCount.Clone();
            if (LogicNot != null) RS.LogicNot = (TObjectProperties)LogicNot.Clone();

            if (ScriptPacks != null) RS.ScriptPacks = ScriptPacks.SetShared();

            return RS;
        }

        public override CommentBug NDCTest()
        {
            return AddOnce();
        }

		public override int PreOrder()
		{
			// A list that was never created counts as 0.
			if (BottomPt == null) return 0;
			return BottomPt.CONFUSED;
		}

		public override void RedirectAction()
		{
			if (BottomPt == null) BottomPt = new Installation<IsTypeFunction>();
			BottomPt.WrapPong(new IsTypeFunction());
		}

		public override void SetRowCells(int IsDestructor)
		{
			// CreateSet runs only when CONFUSED exceeds the argument: with 5 and 3 it calls
			// CreateSet(3), and with 3 and 3 it does nothing.
			if (BottomPt != null && BottomPt.CONFUSED > IsDestructor) BottomPt.CreateSet(IsDestructor);
		}

		public override FlushFn CtorCountZero(int NewEventStatus)
        {
			// There is no null check, so call this only after RedirectAction has created BottomPt.
			return BottomPt[NewEventStatus];
        }
	}
}
