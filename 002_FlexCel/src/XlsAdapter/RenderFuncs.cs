/*
 * Two abstract chart-item bases, one built with TChartType.Bar and one with TChartType.Surface,
 * each keep an Installation list that is created on first need. Each overrides the same four
 * members: report the list's CONFUSED value, add a fresh entry, call CreateSet when CONFUSED
 * exceeds a given number, and index the list. ShowAuth and WriteReport fill an instance that a
 * subclass has already created, after passing it to the inherited GetEntry. ValueSet follows that
 * pattern: it creates itself, fills the copy with WriteReport and returns it from NDCTest.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal abstract class FacebookIdName : MyBitVector
    {
        internal TStackedMode ObjectArray;
		internal bool GetProperty;
		internal Installation<CircleBrush> Event3;
        /// <summary>
        /// Defaults to EsDriveInfo.PostDecrement, and ShowAuth copies it.
        /// </summary>
        internal EsDriveInfo LoginPrompt = EsDriveInfo.PostDecrement;

        protected FacebookIdName()
            : base(TChartType.Bar)
        {
        }

        public void ShowAuth(FacebookIdName InvalidXri)
        {
            GetEntry(InvalidXri);

            InvalidXri.LoginPrompt = LoginPrompt;
            InvalidXri.ObjectArray = ObjectArray;
            InvalidXri.GetProperty = GetProperty;

            if (Event3 != null) InvalidXri.Event3 = Event3.SubscribeCore();
        }

		public override int PreOrder()
		{
			if (Event3 == null) return 0;
			return Event3.CONFUSED;
		}

		public override void RedirectAction()
		{
			if (Event3 == null) Event3 = new Installation<CircleBrush>();
			Event3.WrapPong(new CircleBrush());
		}

		public override void SetRowCells(int DivisibleBy)
		{
			if (Event3 != null && Event3.CONFUSED > DivisibleBy) Event3.CreateSet(DivisibleBy);
		}

		public override FlushFn CtorCountZero(int TrackingNumber)
        {
			// Throws a NullReferenceException if RedirectAction never created Event3.
			return Event3[TrackingNumber];
        }
    }

    internal abstract class Model11 : MyBitVector
    {
        internal bool TestExpr;
		internal Installation<MvxRestClient> LessEqual;
        internal LoginFixture[] DeviceName;

        protected Model11()
            : base(TChartType.Surface)
        {
        }

        /// <summary>
        /// Returns null for a null array. Otherwise it returns a same-length array filled from each
        /// item's GetAliases, so a null item throws.
        /// </summary>
        public LoginFixture[] TestAppend(LoginFixture[] ModifierToken)
        {
            if (ModifierToken == null) return null;
            LoginFixture[] RS = new LoginFixture[ModifierToken.Length];

            for (int i = 0; i < ModifierToken.Length; i++)
            {
                RS[i] = ModifierToken[i].GetAliases();
            }

            return RS;
        }

        public void WriteReport(Model11 Verifier)
        {
            GetEntry(Verifier);

            Verifier.TestExpr = TestExpr;

            if (LessEqual != null) Verifier.LessEqual = LessEqual.SubscribeCore();
            // The target gets a new array from TestAppend, not this instance's array reference.
            Verifier.DeviceName = TestAppend(DeviceName);
        }

		public override int PreOrder()
		{
			if (LessEqual == null) return 0;
			return LessEqual.CONFUSED;
		}

		public override void RedirectAction()
		{
			if (LessEqual == null) LessEqual = new Installation<MvxRestClient>();
			LessEqual.WrapPong(new MvxRestClient());
		}

		public override void SetRowCells(int OpenIdChannel)
		{
			// For example, with CONFUSED at 4, an argument of 4 skips CreateSet and an argument of
			// 2 calls CreateSet(2).
			if (LessEqual != null && LessEqual.CONFUSED > OpenIdChannel) LessEqual.CreateSet(OpenIdChannel);
		}

		public override FlushFn CtorCountZero(int TiltFactor)
        {
			return LessEqual[TiltFactor];
        }
	}

    internal class ValueSet : Model11
    {
        public ValueSet LoadArgs()
		{
			ValueSet RS = new ValueSet();
            WriteReport(RS);
			return RS;
		}

        public override CommentBug NDCTest() 
        {return LoadArgs();}
    }
}
