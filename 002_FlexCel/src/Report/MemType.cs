/*
 * Resolves format names for report cells and holds several name-keyed maps that ignore letter
 * case. ArrayPtr checks a name first against ready formats and then against user formats. A user
 * format is evaluated for the target range and its arguments. GetQueryByName evaluates each
 * argument expression into a plain object. The remaining dictionaries map names to values, cell
 * expressions and user functions, and MouseHover pairs a number with a map of cell expressions.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal struct ArrayPtr
    {
        public CSharpAmbience IsByRef;
        public ReturnStrings StringInequal;

		


        public ArrayPtr(CSharpAmbience ContextKey, ReturnStrings CloseOutput)
        {
            IsByRef = ContextKey;
            StringInequal = CloseOutput;
        }


        internal bool BeginReply(string ListStore)
        {
            if (IsByRef != null && IsByRef.ContainsKey(ListStore)) return true;
            if (StringInequal != null && StringInequal.ContainsKey(ListStore)) return true;
            return false;
        }


        /// <summary>
        /// A ready format wins over a user format of the same name. An unknown name raises
        /// ErrInvalidFormat when the ready-format map exists, and returns null only when that map
        /// is null.
        /// </summary>
        internal CV_cookietype IsSigned(string StatusUrl, Core.ExcelFile CurrentHealth, Core.TXlsCellRange NewLineType, object[] LookAhead)
        {
            CV_cookietype Format;
            if (IsByRef != null && IsByRef.TryGetValue(StatusUrl, out Format)) 
                return Format;

            TFlexCelUserFormat UserFormat;
            if (StringInequal != null && StringInequal.TryGetValue(StatusUrl, out UserFormat))
            {
                // A name registered with no user format object raises ErrUndefinedUserFormat
                // rather than being skipped.
                if (UserFormat == null) Core.FlxMessages.ThrowException(Core.FlxErr.ErrUndefinedUserFormat, StatusUrl);
                Core.TFlxPartialFormat pf = UserFormat.Evaluate(CurrentHealth, NewLineType, LookAhead);
                // Evaluated user formats come back in object form with index -1, so the workbook
                // index is created only if LoadSymbols is called later.
                return new CV_cookietype(pf.Format, pf.Apply, pf.ExternalBorders, false);
            }

            if (IsByRef != null) Core.FlxMessages.ThrowException(Core.FlxErr.ErrInvalidFormat, StatusUrl);

            return null;
        }


        internal static object[] GetQueryByName(Core.ExcelFile ConversationId, int CheckpointData, int TabsToSpaces, int Sharded, int InStandbyMode, TOneCellValue[] CanonicalUrl)
        {
            if (CanonicalUrl == null) return Core.ValidateResult.GetStringIndex<object>();
            object[] ParmValues = new object[CanonicalUrl.Length];

            for (int i = 0; i < CanonicalUrl.Length; i++)
            {
                // Each argument gets its own result holder bound to the workbook, and its value is
                // read from VarianceMask after evaluation.
                MvxStoreSetup SatisfyBrokenRules = new MvxStoreSetup();
                SatisfyBrokenRules.Chunks = ConversationId;
                CanonicalUrl[i].GetFakeEvents(CheckpointData, TabsToSpaces, Sharded, InStandbyMode, SatisfyBrokenRules);
                ParmValues[i] = SatisfyBrokenRules.VarianceMask;
            }

            return ParmValues;

        }

    }

	internal sealed class LeafVTShape : Dictionary<string, object>
	{
		public LeafVTShape() : base(StringComparer.OrdinalIgnoreCase) {}

	}

	internal sealed class ExecutionState : Dictionary<string, TOneCellValue>
	{
		public ExecutionState() : base(StringComparer.OrdinalIgnoreCase) {}

	}

	internal sealed class MvxException : Dictionary<string, TFlexCelUserFunction>
	{
		public MvxException() : base(StringComparer.OrdinalIgnoreCase) {}

	}

    internal class MouseHover
    {
        internal int FolderErrors;
        internal ExecutionState Chosen;

        internal MouseHover(int JsonEncode, ExecutionState MaximumAge)
        {
            FolderErrors = JsonEncode;
            Chosen = MaximumAge;
        }
    }
}
