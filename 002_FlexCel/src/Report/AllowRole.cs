/*
 * Chooses between two cell values at report time by testing a condition. DelayNRequests splits the
 * tag text into three parts. It builds an ActionQueue from the condition text in part 0 and parses
 * parts 1 and 2 into the two candidate values. GetMatch runs the condition and returns the first
 * value when it holds and the second otherwise. ToLineRange then evaluates whichever value
 * GetMatch picked into the caller's RootModule.
 */
using System;
using FlexCel.Core;
namespace FlexCel.Report
{
    internal class AllowRole : ProcSym32
	{
        /// <summary>
        /// Condition text as written in the tag, passed to the StressTest trace together with the
        /// branch that was taken.
        /// </summary>
        private readonly string DataOffset;
		private readonly ActionQueue LoggedInName;
		private readonly TOneCellValue NotMapped1, GradientOutput;

        internal AllowRole(string DisplayFlags, TOneCellValue PeopleList, string UrlData, ActionQueue GrocerySynonym, TOneCellValue CompletedTask, TOneCellValue LoginName)
			: base(DisplayFlags, TValueType.IF, -1)
		{
			LoggedInName = GrocerySynonym;
			NotMapped1 = CompletedTask;
			GradientOutput = LoginName;
			DataOffset = UrlData;
		}

		internal static AllowRole DelayNRequests(ExcelFile LastPoint, UIRequestTools Caption, int AcceptTypes, UpdateResult IsHealthy, FlexCelReport PointerRank, TOneCellValue AllValues, TRichString Underscores, TRichString ArrayIndex)
		{
			TRichString[] DelayDelta = new TRichString[3]; 
			ActionManager.ExecuteAction(Underscores, ArrayIndex, DelayDelta, true);
			// The condition is the only part checked here: null, empty or whitespace-only text
			// raises ErrMissingArgs.
			if (DelayDelta[0] == null || string.IsNullOrEmpty(DelayDelta[0].ToString().Trim())) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Underscores.ToString());

            
            // Each branch gets its own copy of AcceptTypes, because WriteFlyweight may change it
            // by ref and that change must only reach the matching ReadFieldType call.
            int AddressExample = AcceptTypes;
            TOneCellValue ListType = ActionManager.ReadFieldType(ActionManager.WriteFlyweight(LastPoint, DelayDelta[1], ref AddressExample), LastPoint, Caption, AddressExample, IsHealthy, PointerRank);
            int AInteger = AcceptTypes;
            TOneCellValue ShowUser = ActionManager.ReadFieldType(ActionManager.WriteFlyweight(LastPoint, DelayDelta[2], ref AInteger), LastPoint, Caption, AInteger, IsHealthy, PointerRank);

			return new AllowRole(Underscores.ToString(), AllValues, DelayDelta[0].ToString(), new ActionQueue(DelayDelta[0].ToString(), LastPoint, IsHealthy, PointerRank, Caption), ListType, ShowUser); 
		}

        protected override void Dispose(bool Hidden)
        {
            try
            {
                if (Hidden)
                {
                    if (NotMapped1 != null) NotMapped1.Dispose();
                    if (GradientOutput != null) GradientOutput.Dispose();
                }
            }
            finally
            {
                base.Dispose(Hidden);
            }
        }


		protected override void ToLineRange(int AddressExample, int AInteger, int IsFixed, int YesterdayLower, RootModule NumberScanned)
		{
			base.ToLineRange(AddressExample, AInteger, IsFixed, YesterdayLower, NumberScanned);

			// GetMatch runs the condition again here. Its result is compared by reference with
			// NotMapped1 to report which branch was chosen.
			TOneCellValue MyNumber2 = GetMatch(AddressExample, AInteger, IsFixed, YesterdayLower, NumberScanned.StressTest, NumberScanned.BadUri); 
			if (NumberScanned.StressTest != null)
			{
				NumberScanned.StressTest.ElemMatch(DataOffset, MyNumber2 == NotMapped1);
			}
			MyNumber2.LessOrEqual(AddressExample, AInteger, IsFixed, YesterdayLower, NumberScanned); 
		}

		internal override TOneCellValue GetMatch(int TheString2, int DeleteEmails, int TheString1, int Author, TextAnchorTree ShowSpaces, int MapPath)
		{
			// True selects NotMapped1 (part 1); false selects GradientOutput (part 2).
			if (LoggedInName.CreateForSpan(TheString2, DeleteEmails, TheString1, Author, ShowSpaces, MapPath)) return NotMapped1; 
			return GradientOutput;
		}
    }
}
