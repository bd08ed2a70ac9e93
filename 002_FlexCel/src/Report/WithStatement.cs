/*
 * Builds an image-fit node from a tag's parameter text. FormatTimeSpan splits the parameters into
 * four slots. It matches the first against the in-row/don't-grow/don't-shrink names and the second
 * against in-column/don't-grow/don't-shrink, and reads the third and fourth as cell values. All
 * four go into a CommandB, which ToLineRange places in RootModule.ContextEntries before the base
 * evaluation.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report 
{
	#region WithStatement
	/// <summary>
	/// Sets how to fit the object in the worksheet.
	/// </summary>
	/// <example>&lt;#img $var(flxphotoImage), $fit(inrow), $anc(tl;0.2;0.7)&gt;</example>
	internal class WithStatement: ProcSym32
	{
        /// <summary>
        /// Built once in the constructor and shared by every evaluation of this node.
        /// </summary>
        internal CommandB Lookup62;

        private WithStatement(string Backend, TOneCellValue ExtraMembers, SocketProxy LogFactory, SocketProxy ShowSpaces, TOneCellValue RootElement, TOneCellValue GivenName)
			: base(Backend, TValueType.ImgFit, -1)
		{
            Lookup62 = new CommandB(LogFactory, ShowSpaces, RootElement, GivenName);
		}

        internal static WithStatement FormatTimeSpan(ExcelFile ZoomComboBox, UIRequestTools ToolbarOrder, UpdateResult DateTimeLocal, FlexCelReport IsSprite, TOneCellValue NumberToTake, TRichString OtherSub, TRichString MINUTE)
		{
            // SocketProxy.Count is the default for a fit slot that is absent or blank.
            SocketProxy Bluish000 = SocketProxy.Count;
            SocketProxy Intl2325 = SocketProxy.Count;
			TOneCellValue Intro8 = null;
			TOneCellValue TCommand32 = null;
			TRichString[] HreadId15 = new TRichString[4];

			// ExecuteAction fills the four slots in order. A slot left null keeps the default
			// above.
			ActionManager.ExecuteAction(OtherSub, MINUTE, HreadId15, true);


			if (HreadId15[0] != null)
			{
                Bluish000 = SetKeyColumns(HreadId15[0].ToString());
			}

			if (HreadId15[1] != null)
			{
				Intl2325 = OtherMethod(HreadId15[1].ToString());
			}


			// Each -1 goes by reference into WriteFlyweight, and the value it comes back with is
			// passed to ReadFieldType.
			int SpreadSheets1 = -1;
			int RecodingsTimer = -1;


			if (HreadId15[2] != null) 
			{
				Intro8 = ActionManager.ReadFieldType(ActionManager.WriteFlyweight(ZoomComboBox, HreadId15[2], ref SpreadSheets1), ZoomComboBox, ToolbarOrder, SpreadSheets1, DateTimeLocal, IsSprite);
			}

			if (HreadId15[3] != null) 
			{
				TCommand32 = ActionManager.ReadFieldType(ActionManager.WriteFlyweight(ZoomComboBox, HreadId15[3], ref RecodingsTimer), ZoomComboBox, ToolbarOrder, RecodingsTimer, DateTimeLocal, IsSprite);
			}

			return new WithStatement(OtherSub.ToString(), NumberToTake, Bluish000, Intl2325, Intro8, TCommand32);
		}


        /// <summary>
        /// Null or whitespace-only text gives Count. Matching ignores case but not padding, so
        /// unknown or padded text throws ErrInvalidImgFitParameter.
        /// </summary>
        private static SocketProxy SetKeyColumns(string AcceptWildcard)
		{
			if (AcceptWildcard == null || AcceptWildcard.Trim().Length == 0) return SocketProxy.Count;
			if (string.Equals(AcceptWildcard, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase)) 
				return SocketProxy.QueueDisabled;
			if (string.Equals(AcceptWildcard, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) 
				return SocketProxy.XmlMetadata2;
			if (string.Equals(AcceptWildcard, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) 
				return SocketProxy.BsonType;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, AcceptWildcard, ReportTag.StrInRow);
			//never reach here.
            return SocketProxy.Count;
		}

        /// <summary>
        /// Works like SetKeyColumns, but the first name is the in-column one instead of in-row.
        /// Both map to QueueDisabled, so the shared grow and shrink names give the same result in
        /// either slot.
        /// </summary>
        private static SocketProxy OtherMethod(string Chrome)
		{
			if (Chrome == null || Chrome.Trim().Length == 0) return SocketProxy.Count;
			if (string.Equals(Chrome, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase)) 
				return SocketProxy.QueueDisabled;
			if (string.Equals(Chrome, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) 
				return SocketProxy.XmlMetadata2;
			if (string.Equals(Chrome, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) 
				return SocketProxy.BsonType;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, Chrome, ReportTag.StrInCol);
			//never reach here.
            return SocketProxy.Count;
		}


		#region Overrides
		protected override void ToLineRange(int HasMethods, int EndExpression, int FeatureArgs, int CorStepper, RootModule IsTopLevel)
		{
            // Assigned without a null check, replacing any CommandB an earlier node stored.
            IsTopLevel.ContextEntries = Lookup62;
			base.ToLineRange(HasMethods, EndExpression, FeatureArgs, CorStepper, IsTopLevel);
		}
		#endregion
	}
	#endregion
}
