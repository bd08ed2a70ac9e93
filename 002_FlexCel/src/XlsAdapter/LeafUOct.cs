/*
 * Copies the standard summary properties of an ExcelFile into one LeafUOct. Text properties go
 * through CustomLanguage.GetSecondaries. Date properties are stored only when FlxUtils.IsValType
 * reports a DateTime; otherwise their nullable fields stay null. The application name is converted
 * only when it is present, so Postfix otherwise keeps its "" default. The four bool fields are not
 * set here and stay false.
 */
using System;

using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
    internal class LeafUOct
    {
        public string ShowAllMembers = "";
        public string Octoface = "";
        public string AssertVar = "";
        public string SecretUri = "";
        /// <summary>
        /// TimedOut holds the creation time, CurrentNSVar the last-saved time and Candidates the
        /// last-printed time. Each is set by IncludeTest only when the property is a valid date.
        /// </summary>
        public System.Nullable<DateTime> TimedOut;
        public System.Nullable<DateTime> CurrentNSVar;
        public System.Nullable<DateTime> Candidates;
        public string PostDecrement = "";
        public string ForcedBreak = "";
        public string BlockType = "";
        public string Ptable = "";
        public string ForwardReader = "";
        public bool LeftJustify;
        public bool AnchorTree;
        public bool Female;
        public bool UserLocale;
        public string FdInitOnly = "";
        public string Postfix = "";

        /// <summary>
        /// Fields are filled in a fixed order, one CopyDatabase call per property. A property that
        /// is not a date leaves its field null and does not stop the remaining properties from
        /// being read.
        /// </summary>
        internal static LeafUOct IncludeTest(ExcelFile ReplaceMode)
        {
            DateTime temp1;
            DateTime temp2;
            DateTime temp3;
            LeafUOct tmpResult = new LeafUOct();
            tmpResult.ShowAllMembers = CustomLanguage.GetSecondaries(ReplaceMode.CopyDatabase(TPropertyId.Category));
            tmpResult.Octoface = CustomLanguage.GetSecondaries(ReplaceMode.CopyDatabase(TPropertyId.Status));
            tmpResult.AssertVar = CustomLanguage.GetSecondaries(ReplaceMode.CopyDatabase(TPropertyId.Author));
            tmpResult.SecretUri = CustomLanguage.GetSecondaries(ReplaceMode.CopyDatabase(TPropertyId.LastSavedBy));
            // IsValType both tests the type and returns the converted value. Candidates is
            // assigned only when the test succeeds.
            if (FlxUtils.IsValType(ReplaceMode.CopyDatabase(TPropertyId.LastPrinted), out temp1))
            {
                tmpResult.Candidates = temp1;
            }
            tmpResult.PostDecrement = CustomLanguage.GetSecondaries(ReplaceMode.CopyDatabase(TPropertyId.Comments));
            tmpResult.ForcedBreak = CustomLanguage.GetSecondaries(ReplaceMode.CopyDatabase(TPropertyId.Keywords));
            tmpResult.BlockType = CustomLanguage.GetSecondaries(ReplaceMode.CopyDatabase(TPropertyId.RevisionNumber));
            tmpResult.Ptable = CustomLanguage.GetSecondaries(ReplaceMode.CopyDatabase(TPropertyId.Subject));
            tmpResult.ForwardReader = CustomLanguage.GetSecondaries(ReplaceMode.CopyDatabase(TPropertyId.Title));
            if (FlxUtils.IsValType(ReplaceMode.CopyDatabase(TPropertyId.CreateTimeDate), out temp2))
            {
                tmpResult.TimedOut = temp2;
            }
            if (FlxUtils.IsValType(ReplaceMode.CopyDatabase(TPropertyId.LastSavedTimeDate), out temp3))
            {
                tmpResult.CurrentNSVar = temp3;
            }
            tmpResult.FdInitOnly = CustomLanguage.GetSecondaries(ReplaceMode.CopyDatabase(TPropertyId.Version));
            object tmpObj = ReplaceMode.CopyDatabase(TPropertyId.NameOfCreatingApplication);
            // A null application name skips GetSecondaries, so Postfix keeps its "" default
            // instead of the result of converting null.
            if (tmpObj != null)  
            {
				tmpResult.Postfix = CustomLanguage.GetSecondaries(tmpObj);
            }
            return tmpResult;
        }
    }
}
