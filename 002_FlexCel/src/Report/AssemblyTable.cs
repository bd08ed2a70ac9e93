/*
 * Applies a regular expression to a value produced while the report is filled. SwitchMode5 reads
 * three or four arguments: an ignore-case flag of "0" or "1", the pattern, the input value and an
 * optional replacement value. The constructor compiles the pattern once. ToLineRange evaluates the
 * input and returns its first match, or, when a replacement is present, the input with every match
 * replaced.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;
using FlexCel.Core;
namespace FlexCel.Report
{
    internal class AssemblyTable : ProcSym32
	{
        private readonly Regex LiteralContent;
        private readonly TOneCellValue LoginName, OrderByClause;

        internal AssemblyTable(string IsGuid, TOneCellValue Counter2, string HttpStatusCode, RegexOptions IntValue, TOneCellValue WatermarkColor, TOneCellValue MinimumValue)
            : base(IsGuid, TValueType.Regex, -1)
		{
            // Compiled here, so a bad pattern fails when the tag is parsed (Regex throws
            // ArgumentException) rather than on each evaluation.
            LiteralContent = new Regex(HttpStatusCode, IntValue);
            LoginName = WatermarkColor;
            OrderByClause = MinimumValue;
		}


        internal static AssemblyTable SwitchMode5(ExcelFile Picture, UIRequestTools RequestTimeout, int Parents, UpdateResult RouteIndex, FlexCelReport EraseSelection, TOneCellValue Author, TRichString SpaceId, TRichString CurrentDomain)
		{
            List<TRichString> PossibleValue = new List<TRichString>(); 
			ActionManager.IsAltGr(SpaceId, CurrentDomain, PossibleValue); 
			
			// Fewer than 3 arguments raise ErrMissingArgs; more than 4 raise ErrTooMuchArgs.
			if (PossibleValue.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, SpaceId.ToString());
            if (PossibleValue.Count > 4) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, SpaceId.ToString());

            
            int SparkLines = Parents;
            // The pattern is turned into plain text now, so it stays the same for every evaluation
            // of this tag.
            string VariableValues = FlexCel.Core.ExplainPlan.ResolveForIL(ActionManager.WriteFlyweight(Picture, PossibleValue[1], ref SparkLines));
            RegexOptions PaddingLeft = RegexOptions.None;
            int DuplicatesWhere = -1;

			TOneCellValue MessageCode2 = ActionManager.ReadFieldType(ActionManager.WriteFlyweight(Picture, PossibleValue[2], ref DuplicatesWhere), Picture, RequestTimeout, DuplicatesWhere, RouteIndex, EraseSelection); 

			TOneCellValue YearType = null; 
			DuplicatesWhere = -1;
			if (PossibleValue.Count > 3)
			{
				YearType = ActionManager.ReadFieldType(ActionManager.WriteFlyweight(Picture, PossibleValue[3], ref DuplicatesWhere), Picture, RequestTimeout, DuplicatesWhere, RouteIndex, EraseSelection); 
			}


			// The flag is checked only after the value arguments were parsed, so parse errors in
			// those surface first. Any text other than "0" or "1" raises ErrInvalidValue naming
			// the range 0 to 1.
			string DetectFlags = PossibleValue[0].ToString(CultureInfo.CurrentCulture).Trim();
			if (DetectFlags == "1") PaddingLeft |= RegexOptions.IgnoreCase;
			else if (DetectFlags != "0") FlxMessages.ThrowException(FlxErr.ErrInvalidValue, FlxParam.IgnoreCase.ToString(), DetectFlags, 0, 1);

			return new AssemblyTable(SpaceId.ToString(), Author, VariableValues, PaddingLeft, MessageCode2, YearType); 
		}

        protected override void Dispose(bool BlacklistHosts)
        {
            try
            {
                if (BlacklistHosts)
                {
                    if (LoginName != null) LoginName.Dispose();
                    if (OrderByClause != null) OrderByClause.Dispose();
                }
            }
            finally
            {
                base.Dispose(BlacklistHosts);
            }
        }


		protected override void ToLineRange(int PaidDate, int SignUpCommand, int IsDecrement, int CurrentRuleSet, RootModule ResponseUri)
		{
			string Temporary = null;
			// Fresh result holders share only the caller's trace, so the input and replacement
			// results don't overwrite each other or ResponseUri.
			RootModule Initial = new RootModule(ResponseUri.StressTest); 
			LoginName.LessOrEqual(PaidDate, SignUpCommand, IsDecrement, CurrentRuleSet, Initial); 
			if (OrderByClause != null)
			{
				RootModule Increases = new RootModule(ResponseUri.StressTest); 
				OrderByClause.LessOrEqual(PaidDate, SignUpCommand, IsDecrement, CurrentRuleSet, Increases); 
				// Example: pattern \d+, input "a12b34" and replacement "#" give "a#b#".
				Temporary = LiteralContent.Replace(FlexCel.Core.ExplainPlan.ResolveForIL(Initial.ObjectDef), FlexCel.Core.ExplainPlan.ResolveForIL(Increases.ObjectDef)); 
			}
			else
			{
				// Without a replacement only the first match is kept: "a12b34" gives "12", and no
				// match gives an empty string.
				Temporary = LiteralContent.Match(FlexCel.Core.ExplainPlan.ResolveForIL(Initial.ObjectDef)).ToString(); 
			}
			ResponseUri.ObjectDef = Temporary;
			ResponseUri.Misuse = this.NeedsRelayout; 
		}
    }
}
