/*
 * Holds per-cell context and builds a readable dump of evaluated variables. InsertMarker carries
 * an ExcelFile with integer positions and flags, and keeps PageWrite in step with the file's
 * OptionsDates1904. NewTypeContext records TextAnchor entries (name, value, nesting depth) as they
 * are added, while ReadFieldType and SetRangeIL move the depth up and down. SetProcedures turns
 * the list into a TRichString with one coloured, indented line per entry.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Core
{

	/// <summary>
	/// Contains the base values for a certain sheet and cell.
	/// </summary>
	internal class InsertMarker
	{
		[Borrower]internal ExcelFile HeadersIndex;
		internal int ARGLIST;
		internal int Descending;
		internal int Serializer;
		internal int CommitCountEnv;
		internal int FrameReg;
		internal int Committed2;
		internal int Factory;
		internal int GroupName;
		internal bool T1CommitPos;
		internal bool FieldsBuilder;
		[Borrower]internal NewTypeContext FileNames;
		internal int CodeWrite;
		internal bool PageWrite;

		internal InsertMarker(ExcelFile TryEnd, int MaximumValue, int Locality, int ConsumerSecret, int TypeOfParsing, int RotateCCW, int FavoriteFlavor, int Finder, bool TestDatabase) 
		{
			HeadersIndex = TryEnd;
			ARGLIST = MaximumValue;
			Descending = Locality;
			Serializer = ConsumerSecret;
			CommitCountEnv = TypeOfParsing;
			FrameReg = RotateCCW;
			Committed2 = FavoriteFlavor;
			Factory = Finder;
			GroupName = 0;
			T1CommitPos = TestDatabase;
            // PageWrite caches the file's OptionsDates1904 and is false when there is no file.
            // OnTextInput refreshes it when the file changes.
            PageWrite = TryEnd != null && TryEnd.OptionsDates1904;
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy. The clone shares HeadersIndex and FileNames with
		/// the original, while its ints and flags can change independently.
		/// </summary>
		internal InsertMarker TopIntent()
		{
            return (InsertMarker)MemberwiseClone();
        }

		internal void GetCaretLine(TUnsupportedFormulaErrorType Details, string Producers)
		{
			if (HeadersIndex != null)
                HeadersIndex.CollectMethods(Details, Producers);
		}

		/// <summary>
		/// Needs a non-null file, since its OptionsDates1904 is read right away.
		/// </summary>
		internal void OnTextInput(ExcelFile BlobStorage)
		{
			HeadersIndex = BlobStorage;
            PageWrite = BlobStorage.OptionsDates1904;
        }

	}

    class TextAnchor
    {
        internal string ImplicitRole;
        internal object ServerName;
        internal int ConfirmName;

        internal TextAnchor(string DefaultLocator, object SequenceNumber, int RelSeqPos)
        {
            ImplicitRole = DefaultLocator;
            ServerName = SequenceNumber;
            ConfirmName = RelSeqPos;
        }
    }

    /// <summary>
    /// Helper class for debugging. Contains the variables that are currently being evaluated.
    /// </summary>
    class NewTypeContext
    {
        readonly List<TextAnchor> GroupLocked;
        /// <summary>
        /// Current nesting depth. Each new entry stores it, and SetProcedures indents three spaces
        /// per level, so a negative depth gives no indentation.
        /// </summary>
        private int LessThan;

        internal NewTypeContext()
        {
            GroupLocked = new List<TextAnchor>();
        }

        internal TextAnchor GetChars(string UrlCategory, object TabStrip)
        {
            TextAnchor Result = new TextAnchor(UrlCategory, TabStrip, LessThan);
            GroupLocked.Add(Result);
            return Result;           
        }

        internal void ReadFieldType()
        {
            ++LessThan;
        }

        internal void SetRangeIL()
        {
            --LessThan;
        }

        private static void GetReadLock(StringBuilder ReplayFrom, int StartsWithAny)
        {
            for (int i = 0; i < StartsWithAny; i++)
            {
                ReplayFrom.Append("   ");
            }
        }

        /// <summary>
        /// Writes an array between open and close array tokens. A one-dimensional array forms one
        /// group. A two-dimensional array is written column by column, one group per column with
        /// its rows inside, so a 2-row by 3-column array gives three groups of two items each, back
        /// to back. After each item, a run in the base font colour is added so that later text does
        /// not keep the item's colour.
        /// </summary>
        private void GetPinvokeMap(ExcelFile Features, StringBuilder UndoStack, TFlxFont NullTwo, NotAuthorized MarshalInfo, Array PocoProperty)
        {
            int RankCount =
                PocoProperty.Rank < 2
                ? 1
                : PocoProperty.GetLength(1);

            for (int j = 0; j < RankCount; j++)
            {
                NameChange(Features, UndoStack.Length, NullTwo, MarshalInfo, NullTwo.Color);
                UndoStack.Append(TFormulaMessages.TokenChar(TFormulaToken.fmOpenArray));
                for (int i = 0; i < PocoProperty.GetLength(0); i++)
                {
                    if (PocoProperty.Rank < 2)
                    {
                        SetHandler(Features, UndoStack, NullTwo, MarshalInfo, PocoProperty.GetValue(i));
                    }
                    else
                    {
                        SetHandler(Features, UndoStack, NullTwo, MarshalInfo, PocoProperty.GetValue(i, j));
                    }

                    NameChange(Features, UndoStack.Length, NullTwo, MarshalInfo, NullTwo.Color);

                    if (i < PocoProperty.GetLength(0) - 1)
                    {
                        UndoStack.Append(", ");
                    }
                }
                UndoStack.Append(TFormulaMessages.TokenChar(TFormulaToken.fmCloseArray));
            }
        }

        /// <summary>
        /// Starts a formatting run at RouteInvoker with a clone of the given font in the given
        /// colour, and registers that font with the workbook through AddFont.
        /// </summary>
        private void NameChange(ExcelFile Assert, int RouteInvoker, TFlxFont StopOnEof, NotAuthorized StartOver, TExcelColor NodeView)
        {
            TRTFRun RTFRun;
            RTFRun.FirstChar = RouteInvoker;
            TFlxFont NewF = (TFlxFont)StopOnEof.Clone();
            NewF.Color = NodeView;
            RTFRun.FontIndex = Assert.AddFont(NewF);
            StartOver.Add(RTFRun);
        }

        /// <summary>
        /// Appends one value. Null becomes the text null and arrays go through GetPinvokeMap.
        /// Strings and rich strings appear in curly quotes with colour 0x993300, booleans in blue,
        /// error values in red, and anything else in the font's own colour.
        /// </summary>
        private void SetHandler(ExcelFile Topics, StringBuilder Favorited, TFlxFont InMainThread, NotAuthorized BsonType, object Expressions)
        {
            if (Expressions == null)
            {
                Favorited.Append("null");
                return;
            }
            Array array = Expressions as Array;
            if (array != null)
            {
                GetPinvokeMap(Topics, Favorited, InMainThread, BsonType, array);
                return;
            }

            if (Expressions is string || Expressions is TRichString)
            {
                NameChange(Topics, Favorited.Length, InMainThread, BsonType, TExcelColor.FromArgb(0x993300));
                Favorited.Append("“" + Expressions.ToString() + "”");
                return;
            }

            TExcelColor Color = TExcelColor.Automatic;
            if (Expressions is bool) Color = (TExcelColor)Colors.Blue;
            if (Expressions is TFlxFormulaErrorValue) Color = (TExcelColor)Colors.Red;

			if (!Color.IsAutomatic)
				NameChange(Topics, Favorited.Length, InMainThread, BsonType, Color);
			else
				NameChange(Topics, Favorited.Length, InMainThread, BsonType, InMainThread.Color);

            Favorited.Append(Expressions.ToString());
        }

        /// <summary>
        /// Puts each entry on its own line: a bold run covering the indentation and name, then the
        /// value in italics based on the font of format EffectData. DefaultFont is switched to
        /// italic only after its bold version is added, so every value run is italic.
        /// </summary>
        public TRichString SetProcedures(ExcelFile AppGuid, int EffectData)
        {
			NotAuthorized WarpIndices = new NotAuthorized();
            StringBuilder SB = new StringBuilder();
            TFlxFont DefaultFont = AppGuid.GetFormat(EffectData).Font;
            DefaultFont.Style = TFlxFontStyles.Bold;
            int DefaultFN = AppGuid.AddFont(DefaultFont);
			DefaultFont.Style = TFlxFontStyles.Italic;

            bool First = true;
            foreach (TextAnchor TE in GroupLocked)
            {
                if (!First) SB.Append('\n');
				First = false;

                TRTFRun RTFRun;
                RTFRun.FirstChar = SB.Length;
                RTFRun.FontIndex = DefaultFN;
                WarpIndices.Add(RTFRun);
                GetReadLock(SB, TE.ConfirmName);
                SB.Append(TE.ImplicitRole);
                SB.Append(": ");

                SetHandler(AppGuid, SB, DefaultFont, WarpIndices, TE.ServerName);
            }
            return new TRichString(SB.ToString(), WarpIndices, AppGuid);
        }


    }
}
