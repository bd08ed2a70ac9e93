/*
 * Conditional report value holding a parsed condition and two branch values. NamedRegister1 splits
 * the tag into condition, true branch and false branch and parses each one. ProcessStream runs the
 * base step, picks a branch through MakeDataJoin, reports the choice to DefaultGen when present,
 * and then lets the chosen branch process the same node.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class EventsStream : Model3
	{
		string Image1;
		CV_prop Cond;

		TOneCellValue True;
		TOneCellValue False;
		internal EventsStream(string Expression, TOneCellValue ResultMask, string Image, CV_prop Cond, TOneCellValue True, TOneCellValue False)
			: base(Expression, TValueType.IF, -1)
		{
			this.Cond = Cond;
			this.True = True;
			this.False = False;

			Image1 = Image;
		}

		internal static EventsStream NamedRegister1(ExcelFile Denominators, UnquoteReader RequestAccepted, int StackTrace, People ReceiverList, FlexCelReport HttpPut, TOneCellValue DecryptUsing, TRichString Cond, TRichString BlockOn)
		{
			TRichString[] NumCols = new TRichString[3];

			AddFilesTo7Zip.WhenCompleteDo(Cond, BlockOn, NumCols, true);

			// A missing or whitespace-only condition is rejected with ErrMissingArgs before
			// anything is parsed.
			if (NumCols[0] == null || string.IsNullOrEmpty(NumCols[0].ToString().Trim()))
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Cond);

			// Each branch starts from its own copy of the position. SkipWhitespace updates the
			// position by reference, so a shared variable would start the false branch where the
			// true branch ended.
			int o1loc = StackTrace;
			int o0loc = StackTrace; 

			return new EventsStream(Cond.ToString(), DecryptUsing, NumCols[0].ToString(), 
				new CV_prop(NumCols[0].ToString(), Denominators, ReceiverList, HttpPut, RequestAccepted),
				AddFilesTo7Zip.TestLengthTwo(AddFilesTo7Zip.SkipWhitespace(Denominators, NumCols[1], ref o0loc), Denominators, RequestAccepted, o0loc, ReceiverList, HttpPut),
				AddFilesTo7Zip.TestLengthTwo(AddFilesTo7Zip.SkipWhitespace(Denominators, NumCols[2], ref o1loc), Denominators, RequestAccepted, o1loc, ReceiverList, HttpPut)
			);
		}
		/// <summary>
		/// Both branch values are disposed only when Prop2Type is true. The base release sits in
		/// finally so it still runs if a branch throws.
		/// </summary>
		protected override void Dispose(bool Prop2Type)
		{
			try
			{
				if (Prop2Type)
				{
					if (True != null) True.Dispose();
					if (False != null) False.Dispose();
				}
			}
			finally
			{
				base.Dispose(Prop2Type);
			}
		}

		protected override void ProcessStream(int PurgingStore, int EndTimeOfDay, int TestContext, int StateReason, FieldRVATable ItemType)
		{
			base.ProcessStream(PurgingStore, EndTimeOfDay, TestContext, StateReason, ItemType);

			// MakeDataJoin returns the very True or False instance, so the reference comparison
			// below tells DefaultGen which branch was taken.
			TOneCellValue exp = MakeDataJoin(PurgingStore, EndTimeOfDay, TestContext, StateReason, ItemType.DefaultGen, ItemType.GitBinPath);

			if (ItemType.DefaultGen != null) ItemType.DefaultGen.SelectTrigger(Image1, exp == True);
			exp.SetProperties(PurgingStore, EndTimeOfDay, TestContext, StateReason, ItemType);
		}

		/// <summary>
		/// Returns True when GetCalendar succeeds for these coordinates and False otherwise;
		/// neither branch is evaluated here.
		/// </summary>
		internal override TOneCellValue MakeDataJoin(int CacheHour, int CountMonths, int HttpError, int VerbName, FlexCel.Core.ServiceImage State, int AuthBefore)
		{
			if (Cond.GetCalendar(CacheHour, CountMonths, HttpError, VerbName, State, AuthBefore)) return True;

			return False;
		}

	}
}
