/*
 * An AutoPageBreaks report value carrying two whole numbers between 0 and 100. They are parsed
 * once from up to two optional arguments and copied into FamANDAssem and RegSave on every output,
 * after the base output. A missing or empty argument takes the default: 20 for the first and 95
 * for the second.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal class ParentModel: CustomLanguage
	{
		#region Constructors
		internal ParentModel(string DisplaySchema, TOneCellValue ScriptPath, string SubFileDirectory, string NumberOfTilesX): base(DisplaySchema, TValueType.AutoPageBreaks)
		{
		    GroupedSides = WriteRawData(SubFileDirectory, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
			TranslationContext = WriteRawData(NumberOfTilesX, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);
		}

	    /// <summary>
	    /// Returns the default for null or empty text, otherwise the parsed number truncated toward
	    /// zero, so "12.9" gives 12. Text that does not parse, or any result outside 0 to 100
	    /// inclusive, is reported with the given error.
	    /// </summary>
	    private static int WriteRawData(string AsTableAlias, int NewPage, FlxErr SkipToParsed)
	    {
	        int result = -1;
	        if (AsTableAlias == null || AsTableAlias.Length == 0) result = NewPage;
	        else
	        {
	            double nEvent;
	            if (ArrayRangeNode.HasErrors(AsTableAlias, CultureInfo.InvariantCulture, out nEvent))
	            {
	                result = (int) nEvent;
	            }
	            else FlxMessages.ThrowException(SkipToParsed, AsTableAlias);
	        }

	        if (result < 0 || result > 100) 
                FlxMessages.ThrowException(SkipToParsed, AsTableAlias);

	        return result;
	    }

	    #endregion

		internal static ParentModel GetCtorArgs (TRichString BAuthorization, TOneCellValue GuardedBlock, TRichString StrValue)
		{
			List<TRichString> args = new List<TRichString>();
			ToUnixTime.RunAll(BAuthorization, StrValue, args);
			// A third argument is an error. Fewer arguments are allowed and leave the rest null,
			// so the defaults apply.
			if (args.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, BAuthorization);
			string que;
			if (args.Count < 1) que = null;
			else que = RoundFixture.MakeTreeNode(args[0]);
			string position;
			if (args.Count < 2) position = null;
			else position = RoundFixture.MakeTreeNode(args[1]);
			return new ParentModel(BAuthorization.ToString(), GuardedBlock, que, position);
		}
		
		protected override void OutputToJson(int IsLookup, int ObjKeyWeakRef, int AttachmentValue, int NewCount, IsExpression Anchor)
		{
			base.OutputToJson(IsLookup, ObjKeyWeakRef, AttachmentValue, NewCount, Anchor);
			Anchor.FamANDAssem = GroupedSides;
		    Anchor.RegSave = TranslationContext;
		}

		private int GroupedSides;
		private int TranslationContext;
	}
}
