/*
 * Evaluates an expression and can then re-evaluate its text result as a new expression a given
 * number of times. CallNextHookEx takes the expression and an optional loop count, and records the
 * nesting depth as one more than the caller's BlockMD5. ToLineRange checks the count and the
 * depth, then chains the evaluations with a fresh UIRequestTools at that depth.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.Report
{
    internal class ProgressRing: ProcSym32
	{
		private readonly ActionQueue MinHistory, ErrorReason;

        
        [Borrower]
		private readonly ExcelFile CanWrite;

        
        [Borrower]
		private readonly UpdateResult Fetcher;

        
        [Borrower]
		private readonly FlexCelReport HTBOTTOMLEFT;

		/// <summary>
		/// Nesting depth of this tag, compared with ExpressionRecursionLimit on every evaluation.
		/// </summary>
		private readonly int ConsumerKey;

        internal ProgressRing(string IsWrapper, TOneCellValue RegisterValue, ActionQueue IsValidCss, ActionQueue ContentPreview, ExcelFile Anonymous, UpdateResult StatusId, FlexCelReport LeaseDuration, int FormName)
            : base(IsWrapper, TValueType.Evaluate, -1)
		{
            MinHistory = IsValidCss; 
			ErrorReason = ContentPreview; 
			CanWrite = Anonymous;
			Fetcher = StatusId;
			HTBOTTOMLEFT = LeaseDuration; 
			ConsumerKey = FormName;
		}

		internal static ProgressRing CallNextHookEx(string BaseUri, TRichString Patterns, TOneCellValue TimeFormatDay, ExcelFile MyList, UpdateResult Combiner, FlexCelReport MessageHandler, UIRequestTools SelectColumns)
		{
            List<TRichString> AllowedReferrer = new List<TRichString>(); 
			ActionManager.IsAltGr((TRichString)BaseUri, Patterns, AllowedReferrer); 
			// One or two arguments are accepted; the second is the loop count.
			if (AllowedReferrer.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, BaseUri);
			if (AllowedReferrer.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, BaseUri);

			ActionQueue ErrorReason = null;
			if (AllowedReferrer.Count > 1)
			{
				ErrorReason = new ActionQueue(AllowedReferrer[1].ToString(), MyList, Combiner, MessageHandler, SelectColumns);
			}

			ActionQueue ShowUser = new ActionQueue(AllowedReferrer[0].ToString(), MyList, Combiner, MessageHandler, SelectColumns); 

			return new ProgressRing(BaseUri, TimeFormatDay, ShowUser, ErrorReason, MyList, Combiner, MessageHandler, SelectColumns.BlockMD5 + 1); 
		}

		protected override void ToLineRange(int ClientMode, int Pooled, int ExpectedUser, int COMPLETED, RootModule PageRanges)
		{
			int Loops = 1; 
			if (ErrorReason != null)
			{
				object TokenQuanity = ErrorReason.TestMoveTo(ClientMode, Pooled, ExpectedUser, COMPLETED, PageRanges.StressTest, PageRanges.BadUri); 
				if (!(TokenQuanity is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidValue3, "loop-count", FlexCel.Core.ExplainPlan.ResolveForIL(TokenQuanity)); 
				// The cast truncates, so 2.9 becomes 2. Values outside 0 to 20 raise
				// ErrInvalidValue.
				Loops = (int)(double)TokenQuanity; 
				if (Loops < 0 || Loops > 20) FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "loop-count", Loops, 0, 20); 
			}

			if (ConsumerKey > HTBOTTOMLEFT.ExpressionRecursionLimit)
			{
				FlxMessages.ThrowException(FlxErr.ErrCircularReference, "<#evaluate>");
			}

			UIRequestTools HourList = new UIRequestTools(ConsumerKey, null); 

			ActionQueue RevenueMax = MinHistory;
			// Each pass turns the current result into text and parses it as a new ActionQueue.
			// Example: Loops 3 builds two new queues and evaluates three times in total, while 0
			// and 1 both evaluate once.
			for (int i = 0; i < Loops - 1; i++)
			{
				RevenueMax = new ActionQueue(FlexCel.Core.ExplainPlan.ResolveForIL(RevenueMax.TestMoveTo(ClientMode, Pooled, ExpectedUser, COMPLETED, PageRanges.StressTest, PageRanges.BadUri)), CanWrite, Fetcher, HTBOTTOMLEFT, HourList); 
			}

			PageRanges.ObjectDef = RevenueMax.TestMoveTo(ClientMode, Pooled, ExpectedUser, COMPLETED, PageRanges.StressTest, PageRanges.BadUri);
			PageRanges.Misuse = this.NeedsRelayout; 
		}

        
        internal override TOneCellValue RegisterRef()
        {
            // Delegates to the first expression's IsInsert.
            return MinHistory.IsInsert();
        }


    }
}
