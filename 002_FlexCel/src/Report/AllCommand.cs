/*
 * Looks up one value in a named data table for a report cell. The constructor resolves the table
 * through the report and finds the result column and every key column, throwing if any of them is
 * missing. FindMethodNode splits the tag text into four parts: table name, comma-separated key
 * column names, key expression and result column. ExpandCapacity evaluates the key expression and
 * passes its value to the table's Lookup. It stores what comes back, with carriage returns in
 * strings turned into spaces. Dispose releases the key expression.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;


namespace FlexCel.Report
{
	/// <summary>
	/// A Lookup node.
	/// </summary>
    internal sealed class AllCommand : BrushSorter
    {
        #region Private Methods
        /// <summary>
        /// Order matters here: MinWorkingSet must be resolved before any column can be looked up in
        /// its Mutator. Values2 is the full tag text and is used only in the error for a missing
        /// table.
        /// </summary>
        private AllCommand(string LBraceToken, TOneCellValue CurrentName, string NameFullPath, string GotDefault, TOneCellValue RotateCW, string ActivityType, int StartCalled, FlexCelReport Resident, string Values2)
            : base(LBraceToken, TValueType.Lookup, StartCalled)
        {
            BaseMethod = RotateCW;
            MinWorkingSet = Resident.GetMaxOf(NameFullPath);
            if (MinWorkingSet == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, NameFullPath, Values2);

            // A negative index means the column was not found, so an unknown result column stops
            // construction here.
            int LookupCol = (int)MinWorkingSet.Mutator.GetColumn(ActivityType);
            if (LookupCol < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ActivityType, NameFullPath);

            // The lookup definition keeps the key column indexes in the order they were named, the
            // result column, and the raw key-name text.
            Segments = new TLookupFieldDefinition(GenerateClass(MinWorkingSet.Mutator, GotDefault, NameFullPath), LookupCol, GotDefault);
        }


        /// <summary>
        /// Turns comma-separated key names into column indexes, trimming each name, so "Id, Date"
        /// yields two indexes in that order. A null list or any unknown name throws.
        /// </summary>
        private int[] GenerateClass(VirtualDataTable IsDisabled, string SendFailureIn, string HandlePadding)
        {
            if (SendFailureIn == null) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);

            string[] KeyNames = SendFailureIn.Split(new char[] { ',' });
            if (KeyNames.Length < 1) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);

            int[] KeyCols = new int[KeyNames.Length];
            for (int i = 0; i < KeyCols.Length; i++)
            {
                string K = KeyNames[i].Trim();
                int KeyCol = (int)IsDisabled.GetColumn(K);
                if (KeyCol < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, K, HandlePadding);
                KeyCols[i] = KeyCol;
            }
            return KeyCols;
        }

        /// <summary>
        /// FontIndex is taken from the first rich-text run only when that run starts at the first
        /// character; otherwise it stays -1. DecimalDigits starts at -1 and is passed by reference
        /// while the key expression is parsed.
        /// </summary>
        internal static AllCommand FindMethodNode(ExcelFile IsSane, Logging CanTimeout, MockRealm Relatives, FlexCelReport IsEmpty, TOneCellValue CurrentTab, TRichString IsCharSetAuto, TRichString ValueDouble)
        {
            TRichString[] RSs = new TRichString[4];
            int DecimalDigits = -1;

            DropPlace.SerializeTest(IsCharSetAuto, ValueDouble, RSs);

            int FontIndex = -1;
            if (IsCharSetAuto.RTFRunCount > 0 && IsCharSetAuto.RTFRun(0).FirstChar == 0) FontIndex = IsCharSetAuto.RTFRun(0).FontIndex;

            return new AllCommand(IsCharSetAuto.ToString(), CurrentTab, RSs[0].ToString(), RSs[1].ToString(), DropPlace.SetJSMode(DropPlace.ToObservable(IsSane, RSs[2].Trim(), ref DecimalDigits), IsSane, CanTimeout, DecimalDigits, Relatives, IsEmpty), RSs[3].ToString(), FontIndex, IsEmpty, IsCharSetAuto.ToString());
        }
        #endregion

        #region Overrides
        /// <summary>
        /// The key expression is disposed only on an explicit dispose, and the finally block makes
        /// sure the base class is disposed even if that throws.
        /// </summary>
        protected override void Dispose(bool ClassOrder)
        {
            try
            {
                if (ClassOrder && BaseMethod != null) BaseMethod.Dispose();
            }
            finally
            {
                base.Dispose(ClassOrder);
            }
        }

        /// <summary>
        /// The key is evaluated into its own RootDest so the caller's DayMap is written only after
        /// the lookup completes.
        /// </summary>
        protected override void ExpandCapacity(int CharacterClass, int IsDefault, int Quality, int Orderer, RootDest InternalTcpIp)
        {
            InternalTcpIp.CsrfHookName = TestFileInput;
            RootDest Rd = new RootDest(InternalTcpIp.RequestRefuse);
            BaseMethod.TestSerialize1(CharacterClass, IsDefault, Quality, Orderer, Rd);
            object o = null;
            // An array result is used directly as one value per key column; any other value is
            // wrapped in a one-element array, so a single key behaves like a one-column key.
            object[] OO = Rd.DayMap as object[];
            if (OO != null)
                o = MinWorkingSet.Mutator.Lookup(Segments, OO, MinWorkingSet.NickNames);
            else
                o = MinWorkingSet.Mutator.Lookup(Segments, new object[] { Rd.DayMap }, MinWorkingSet.NickNames);


            // A failed lookup leaves the cell value null.
            if (o == null)
                InternalTcpIp.DayMap = null;
            else
            {
                object Tmp = o;

                //We only replace cr for space in strings.
                if (Tmp is string S1 && S1.IndexOf('\r') >= 0) Tmp = S1.Replace('\r', ' ');

                InternalTcpIp.DayMap = Tmp;
            }
        }
		#endregion

        #region Private Fields
        private TOneCellValue BaseMethod;
        private UpdateResult MinWorkingSet;
        private TLookupFieldDefinition Segments;
        #endregion
    }
}
