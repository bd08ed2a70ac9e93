/*
 * Evaluates an expression given as the first tag argument, and can repeat that evaluation a number
 * of times given by an optional second argument. WithSchedule splits the tag text into arguments
 * and builds a DialogTrace for each one. It also records a nesting depth one deeper than the
 * caller's. At render time, ReadXmlString reads the count and turns each intermediate result back
 * into text. That text is parsed as a new expression, and the last evaluation is stored in the
 * helper's FdReservedMask.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using FlexCel.Core;
using System.Resources;

namespace FlexCel.Report
{
	internal class LeafMFunc : ReadIndexStats
	{
		private readonly DialogTrace Factorys;
		private readonly DialogTrace StoredContext;
		[Borrower] private readonly ExcelFile PhoneNumber;
		[Borrower] private readonly PullOperation TcpPortCmd;
		[Borrower] private readonly FlexCelReport StreamIdIndex;

		/// <summary>
		/// Nesting depth of this tag. It is checked against the report's ExpressionRecursionLimit
		/// and passed to the SetterBinder used for re-parsed expressions.
		/// </summary>
		private readonly int DoKeywordRole;

		internal LeafMFunc(string OperationState, TOneCellValue NestingLevel, DialogTrace MailSourceType, DialogTrace IncludeOutput, ExcelFile HistorySize, PullOperation RetrieveRowKey, FlexCelReport RenewalDate, int AppContainer):
			base(OperationState, TValueType.Evaluate, -1)
		{
			Factorys = MailSourceType;
			StoredContext = IncludeOutput;
			PhoneNumber = HistorySize;
			TcpPortCmd = RetrieveRowKey;
			StreamIdIndex = RenewalDate;
			DoKeywordRole = AppContainer;
		}

		internal static LeafMFunc WithSchedule(string NameFullPath, TRichString InlineResults, TOneCellValue MoreBlarg, ExcelFile UnixEpoch, PullOperation SnapshotAge, FlexCelReport UploadScript, SetterBinder TokenIssuer)
		{
			List<TRichString> l = new List<TRichString>();
			RecType.AddPutRoute(NameFullPath, InlineResults, l);
			// Only one or two arguments are accepted: l[0] is the expression and l[1] is the
			// optional count.
			if (l.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, NameFullPath);
			if (l.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, NameFullPath);

			DialogTrace FrequencyType = null;
			// With no second argument, StoredContext stays null and ReadXmlString keeps the count
			// at 1.
			if (l.Count > 1) FrequencyType = new DialogTrace(l[1].ToString(), UnixEpoch, SnapshotAge, UploadScript, TokenIssuer);
			DialogTrace End = new DialogTrace(l[0].ToString(), UnixEpoch, SnapshotAge, UploadScript, TokenIssuer);
			return new LeafMFunc(NameFullPath, MoreBlarg, End, FrequencyType, UnixEpoch, SnapshotAge, UploadScript, TokenIssuer.Liquid + 1);
        }


		protected override void ReadXmlString(int LoadedJobs, int IsApproved, int Column1, int Restaurants, UpdateHelper Postfixes)
		{
			// A count of 1 means the expression is evaluated once and nothing is re-parsed.
			int Key = 1;

			if (StoredContext != null)
			{
				object RepeatedTask = StoredContext.WriteHeaders(LoadedJobs, IsApproved, Column1, Restaurants, Postfixes.WriterSource, Postfixes.ExtraMembers);
				if (!(RepeatedTask is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidValue3, "loop-count", FlexCel.Core.Logger.MakeResult(RepeatedTask));
				// The double is truncated toward zero, so 2.7 becomes 2.
				Key = (int)(double)RepeatedTask;
				// Counts of 0 and 1 behave the same, because the loop below runs zero times and
				// the final evaluation still happens.
				if (Key < 0 || Key > 20) FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "loop-count", Key, 0, 20);
			}

			if (DoKeywordRole > StreamIdIndex.ExpressionRecursionLimit) FlxMessages.ThrowException(FlxErr.ErrCircularReference, "<#evaluate>");
			SetterBinder NewOffset = new SetterBinder(DoKeywordRole, null);

			DialogTrace Operation = Factorys;

			for (int i = 0; i < Key - 1; i++)
			{
				Operation = new DialogTrace(FlexCel.Core.Logger.MakeResult(Operation.WriteHeaders(LoadedJobs, IsApproved, Column1, Restaurants, Postfixes.WriterSource, Postfixes.ExtraMembers)), PhoneNumber, TcpPortCmd, StreamIdIndex, NewOffset);
			}

			Postfixes.FdReservedMask = Operation.WriteHeaders(LoadedJobs, IsApproved, Column1, Restaurants, Postfixes.WriterSource, Postfixes.ExtraMembers);
			Postfixes.NodeFactory = LockSlim;
		}

		internal override TOneCellValue TomorrowAt()
		{
			return Factorys.EnterMode();
		}
	}
}
