/*
 * Builds an image-position node from a tag's parameter text. GetAppDomain splits the parameters
 * into four slots. It matches the first against the top/center/bottom names and the second against
 * left/center/right, and reads the third and fourth as cell values. All four go into an
 * ArgbFixture, which ToLineRange places in RootModule.ItemIndex before the base evaluation.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report 
{
	#region LinearRetry
	/// <summary>
	/// Sets the position of an object in the worksheet.
	/// </summary>
	/// <example>&lt;#img $var(flxphotoImage), $fmt(100%), $pos(left)&gt;</example>
	internal class LinearRetry: ProcSym32
	{
        /// <summary>
        /// Built once in the constructor and reused on every evaluation.
        /// </summary>
        internal ArgbFixture XmlComment;

        private LinearRetry(string IfMatch, TOneCellValue NewProxy, InputBehavior ResizePalette, Scanline OptionalInput, TOneCellValue NewRangeStart, TOneCellValue TestDataFile)
			: base(IfMatch, TValueType.ImgPos, -1)	
		{
            XmlComment = new ArgbFixture(ResizePalette, OptionalInput, NewRangeStart, TestDataFile);
		}


		internal static LinearRetry GetAppDomain(ExcelFile SUCCEEDED, UIRequestTools IsSingleLine, UpdateResult OperationId, FlexCelReport ListStore, TOneCellValue SubSomething, TRichString CounterName, TRichString ReadMore)
		{
            // Defaults used when a parameter is absent: ShowHelpDescr, Value, and null for both
            // cell values.
            InputBehavior SP115122 = InputBehavior.ShowHelpDescr;
			Scanline HL13V5 = Scanline.Value;
			TOneCellValue StdDataType19 = null;
			TOneCellValue LowBytes = null;
			// ExecuteAction fills these four slots in order. A slot it leaves null keeps the
			// matching default above.
			TRichString[] LibName = new TRichString[4];
			ActionManager.ExecuteAction(CounterName, ReadMore, LibName, true);


			if (LibName[0] != null)
			{
				SP115122 = BuildGraph(LibName[0].ToString());
			}

			if (LibName[1] != null)
			{
				HL13V5 = ParseElements(LibName[1].ToString());
			}


			// Each -1 is passed by reference to WriteFlyweight, and the value it comes back with
			// is then given to ReadFieldType.
			int BlitzTitle = -1;
			int BlockTypeCache = -1;


			if (LibName[2] != null) 
			{
				StdDataType19 = ActionManager.ReadFieldType(ActionManager.WriteFlyweight(SUCCEEDED, LibName[2], ref BlitzTitle), SUCCEEDED, IsSingleLine, BlitzTitle, OperationId, ListStore);
			}

			if (LibName[3] != null) 
			{
				LowBytes = ActionManager.ReadFieldType(ActionManager.WriteFlyweight(SUCCEEDED, LibName[3], ref BlockTypeCache), SUCCEEDED, IsSingleLine, BlockTypeCache, OperationId, ListStore);
			}

			return new LinearRetry(CounterName.ToString(), SubSomething, SP115122, HL13V5, StdDataType19, LowBytes );
		}		

		/// <summary>
		/// Null, empty or whitespace-only text gives ShowHelpDescr. Otherwise the match ignores
		/// case but not padding, so " top " matches nothing and throws ErrInvalidImgPosParameter
		/// listing the three valid names.
		/// </summary>
		private static InputBehavior BuildGraph(string WhileToken)
		{
			if (WhileToken == null || WhileToken.Trim().Length == 0) return InputBehavior.ShowHelpDescr;
			if (string.Equals(WhileToken, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase)) 
				return InputBehavior.NoRecipients;
			if (string.Equals(WhileToken, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) 
				return InputBehavior.IntProperty1;
			if (string.Equals(WhileToken, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase)) 
				return InputBehavior.Immediatev2;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, WhileToken, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);
			//never reach here.
			return InputBehavior.ShowHelpDescr;
		}
		
		/// <summary>
		/// Follows the same rules as BuildGraph with the left/center/right names. StrAlignCenter is
		/// accepted here and in BuildGraph, so "center" is valid in either slot.
		/// </summary>
		private static Scanline ParseElements(string AllFoldings)
		{
			if (AllFoldings == null || AllFoldings.Trim().Length == 0) return Scanline.Value;
			if (string.Equals(AllFoldings, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase)) 
				return Scanline.MessageElement;
			if (string.Equals(AllFoldings, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) 
				return Scanline.ClaimedId;
			if (string.Equals(AllFoldings, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase)) 
				return Scanline.ActualSmtpHost;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, AllFoldings, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);
			//never reach here.
			return Scanline.Value;
		}


		#region Overrides
		/// <summary>
		/// ItemIndex is assigned without a null check, replacing whatever an earlier node stored
		/// there.
		/// </summary>
		protected override void ToLineRange(int IsInitOnly, int BaseAdress, int AsObjectId, int Surface, RootModule Renderers)
		{
            Renderers.ItemIndex = XmlComment;
			base.ToLineRange(IsInitOnly, BaseAdress, AsObjectId, Surface, Renderers);
		}
		#endregion
	}
	#endregion
}
