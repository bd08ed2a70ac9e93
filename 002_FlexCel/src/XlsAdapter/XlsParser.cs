/*
 * Keeps per-pane cell selections and moves them between raw records and output streams.
 * SqlMessageLog reads a pane index, an active row and column, an active range index and a list of
 * ranges out of its byte buffer. WeatherInfo holds one pane's state, which GetPdbFileName fills
 * from such a record or SetError sets directly. Redraw writes that state back as one or more
 * chunks, and GetValueAsLong predicts their total size using the same CalcChunkNum arithmetic.
 * ChunkType owns four WeatherInfo slots indexed by TPanePosition, routes records into them, and
 * uses ShouldBeTrue to pick which slots to size and write.
 */
using System;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
    internal class VenuesResponse : WidgetId1
    {
        /// <summary>
        /// Ignores its argument and returns a fresh AssemblyTable for every slot that TryReduce
        /// creates.
        /// </summary>
        protected override CustomDateTime GetBlogDate(int IsAbsoluteUri)
        {
            return new AssemblyTable();
        }
 
        /// <summary>
        /// Appends one new entry for each index from Advanced through RequestDate, then passes
        /// MapBsonArrayTo to the entry at RequestDate; if RequestDate is below Advanced the loop
        /// adds nothing and the indexer must already reach RequestDate.
        /// </summary>
        internal void TryReduce(LongPair MapBsonArrayTo, int RequestDate)
        {
            for (int i = Advanced; i <= RequestDate; i++)
            {
                AutoHideDelay.Add(GetBlogDate(TestSQLite10(i)));
            }


            AutoHideDelay[RequestDate].UnloadSymbols(MapBsonArrayTo);
        }

        internal void TraceWriteTest(int VirtualMember)
        {
            // Visits existing entries from the last index down to zero, and within each entry
            // calls CreateSpecs on positions from Count-1 down to the LastWord reported by
            // NotifyWatches, so positions below LastWord are left alone.
            for (int i = Advanced - 1; i >= 0; i--)
            {
                CustomDateTime Container = this[i];
                int LastWord;
                if (Container.NotifyWatches(VirtualMember, out LastWord))
                    Container.FixRootDest(LastWord);

                for (int j = Container.Count - 1; j >= LastWord; j--)
                    Container.CreateSpecs(j);
            }
        }
    }

    internal class SqlMessageLog : OAuthToken
    {
        internal SqlMessageLog(int IsInValidState, byte[] FriendlyName, DebuggerObject ObjectsToParse)
            :
            base(IsInValidState, FriendlyName, ObjectsToParse)
        {
        }

        /// <summary>
        /// Byte 0 of the buffer holds the pane; any value outside 0..3 is stored as 3 instead of
        /// being rejected.
        /// </summary>
        internal TPanePosition RawDocuments
        { 
            get { return (TPanePosition)DirtyBaseText[0]; }
            set 
            {
                if ((int)value < 0 || (int)value > 3)
                {
                    DirtyBaseText[0] = 3;
                    return;
                }
                DirtyBaseText[0] = (byte)value;
            }
        }

        /// <summary>
        /// Offset 1 holds the active row; values outside 0..Max_Rows are silently dropped, leaving
        /// the old value.
        /// </summary>
        internal int ExtraParam
        {
            get { return GetThisValue(1); }
            set 
            {
                if (value >= 0 && value <= FlxConsts.Max_Rows) BuildTextMap(1, value);
            }
        }

        /// <summary>
        /// Offset 3 holds the active column, with out-of-range values likewise ignored.
        /// </summary>
        internal int LastLineNumber
        {
            get { return GetThisValue(3); }
            set
            {
                if (value >= 0 && value <= FlxConsts.Max_Columns) BuildTextMap(3, value);
            }
        }

        /// <summary>
        /// Offset 5 holds the index of the active range within PluralName.
        /// </summary>
        internal int IsFriend
        {
            get { return GetThisValue(5); }
        }

        /// <summary>
        /// Offset 7 gives the range count, and each range takes 6 bytes from offset 9: two 16-bit
        /// values at +0 and +2, then two single bytes at +4 and +5. For range 1 that means offsets
        /// 15, 17, 19 and 20.
        /// </summary>
        internal TXlsCellRange[] PluralName
        {
            get
            {
                TXlsCellRange[] Result = new TXlsCellRange[GetThisValue(7)];
                for (int i = 0; i < Result.Length; i++) Result[i] = new TXlsCellRange(GetThisValue(9 + i * 6), this.DirtyBaseText[13 + i * 6], this.GetThisValue(11 + i * 6), this.DirtyBaseText[14 + i * 6]);
                return Result;
            }
        }
    }

    /// <summary>
    /// One pane's selection: MethodCache is the active row, ContentLoaded the active column,
    /// CustomMods the active range index and OriginalStream the selected ranges.
    /// </summary>
    internal class WeatherInfo
    {
        private int MethodCache;
        private int ContentLoaded;
        private int CustomMods;
        private TXlsCellRange[] OriginalStream;
        /// <summary>
        /// Returns a new object with copied row and column and a range array whose elements are
        /// cloned, so changes to the copy's ranges do not reach the source.
        /// </summary>
        internal static WeatherInfo DeleteNonce(WeatherInfo CurrentIndent)
        {
            if (CurrentIndent == null) return null;
            
            WeatherInfo OldFormat = new WeatherInfo();
            
            OldFormat.MethodCache = CurrentIndent.MethodCache;
            OldFormat.ContentLoaded = CurrentIndent.ContentLoaded;
            if (CurrentIndent.OriginalStream == null)
                OldFormat.OriginalStream = null;
            else
            {
                OldFormat.OriginalStream = new TXlsCellRange[CurrentIndent.OriginalStream.Length];
                for (int i = 0; i < OldFormat.OriginalStream.Length; i++) OldFormat.OriginalStream[i] = (TXlsCellRange)CurrentIndent.OriginalStream[i].Clone();
            }
            
            return OldFormat;
        }

        /// <summary>
        /// Advances VersionFile past the next chunk of at most 1367 ranges and returns that chunk's
        /// byte size: 13 fixed bytes plus 6 per range. With 3000 ranges, the calls go 0 to 1367
        /// giving 8215, then 1367 to 2734 giving 8215, then 2734 to 3000, where the chunk holds 266
        /// ranges and the size is 13 + 1596 = 1609.
        /// </summary>
        private ushort CalcChunkNum(ref int VersionFile)
        {
            if (VersionFile > OriginalStream.Length)  FlxMessages.ThrowException(FlxErr.ErrInternal);
            
            int FmLimit = 1367;
            VersionFile += FmLimit;
            int ChunkBitSize = FmLimit;
            if (VersionFile > OriginalStream.Length)
            {
                ChunkBitSize = OriginalStream.Length - (VersionFile - FmLimit);
                VersionFile = OriginalStream.Length;
            }
            return (ushort) (13 + (ChunkBitSize * 6));
        }

        /// <summary>
        /// Does nothing when there are no ranges or when IsCustom excludes cell selections;
        /// otherwise it emits as many chunks as CalcChunkNum produces.
        /// </summary>
        internal void Redraw(MessageOpcode SuggestedState, AMapEntry ToFormat, byte FastModInsert)
        {
            if (OriginalStream == null || OriginalStream.Length == 0) return;
            
            if ((ToFormat.InDoubleQuote & TExcludedRecords.CellSelection) != 0) return;

            byte[] OriginalNToRecord = new byte[1];
            OriginalNToRecord[0] = FastModInsert;

            int KelvinFormat = 0;
            int StartIndex;
            do
            {
                StartIndex = KelvinFormat;
                ushort LibSize = CalcChunkNum(ref KelvinFormat);

                // The length passed with 0x1D is the chunk size minus the 4 header bytes that
                // CalcChunkNum counts in its 13.
                SuggestedState.CharTest1(0x1D, (ushort)(LibSize - 4));
                SuggestedState.CleanUp(OriginalNToRecord, OriginalNToRecord.Length);
                SuggestedState.IsNotSet(this.MethodCache);
                SuggestedState.ExecuteView(this.ContentLoaded);
                // Each chunk repeats the same pane, active cell and active index; only the count
                // and the slice of ranges differ.
                SuggestedState.OnValueChanged((ushort)CustomMods);
                
                int Count = KelvinFormat - StartIndex;
                SuggestedState.OnValueChanged((ushort)Count);

                for (int i = 0; i < Count; i++)
                {
                    // Ranges are written top, bottom, left, right, the same order SqlMessageLog
                    // reads them in, with bottom and right passed through OcticonImage conversions
                    // first.
                    SuggestedState.IsNotSet(OriginalStream[StartIndex + i].Top);
                    SuggestedState.IsNotSet(OcticonImage.VisitNew(OriginalStream[StartIndex + i].Bottom));
                    SuggestedState.PreCompute(OriginalStream[StartIndex + i].Left);
                    SuggestedState.PreCompute(OcticonImage.Ruleset(OriginalStream[StartIndex + i].Right));
                }
            } while (KelvinFormat < OriginalStream.Length);
        }

        /// <summary>
        /// Writes a single 0x1D entry to Sharing: a bounding range, then the active row and column.
        /// It writes nothing if the active cell is beyond row 16383 or column 255.
        /// </summary>
        internal void GenBodyCode(DailyCalendar Sharing, AttributeBlock Passives)
        {
            if (MethodCache > 16383) return;
            if (ContentLoaded > 255) return;
            
            // By default the range is just the active cell; the first stored range replaces it
            // only if it is well ordered and fits within 16383 rows and 255 columns.
            TXlsCellRange FontTwoLevels = new TXlsCellRange(MethodCache, ContentLoaded, MethodCache, ContentLoaded);
            if (OriginalStream != null && OriginalStream.Length > 0)
            {
                TXlsCellRange r = OriginalStream[0];
                if (r.Left >= 0 && r.Right <= 255 && r.Left <= r.Right && r.Top >= 0 && r.Bottom <= 16383 && r.Top <= r.Bottom)
                {
                    FontTwoLevels = r;
                }

            }

            Sharing.ElementSizeOf(0x1D);
            Sharing.AddMoreTask((ushort)FontTwoLevels.Top);
            Sharing.ElementSizeOf((byte)FontTwoLevels.Left);
            Sharing.AddMoreTask((ushort)FontTwoLevels.Bottom);
            Sharing.ElementSizeOf((byte)FontTwoLevels.Right);
            Sharing.AddMoreTask((ushort)MethodCache);
            Sharing.ElementSizeOf((byte)ContentLoaded);
        }

        /// <summary>
        /// Sums the chunk sizes Redraw would produce, so the two must stay in step through
        /// CalcChunkNum; with no ranges it returns 0, matching Redraw writing nothing. For 3000
        /// ranges it gives 18039.
        /// </summary>
        internal long GetValueAsLong()
        {
            if (OriginalStream == null || OriginalStream.Length == 0) return 0;
            long Order = 0;

            int KelvinFormat = 0;
            do
            {
                Order += CalcChunkNum(ref KelvinFormat);

            } while (KelvinFormat < OriginalStream.Length);

            return Order;
        }

        /// <summary>
        /// Active row, column and index are overwritten by each record, while the record's ranges
        /// are appended after any already stored, so a selection split across several records is
        /// rebuilt in order.
        /// </summary>
        internal void GetPdbFileName(SqlMessageLog GroupHeight)
        {
            MethodCache = GroupHeight.ExtraParam;
            ContentLoaded = GroupHeight.LastLineNumber;
            TXlsCellRange[] TabImage = GroupHeight.PluralName;

            if (this.OriginalStream == null)
                OriginalStream = TabImage;
            else
            {
                TXlsCellRange[] Previous = new TXlsCellRange[this.OriginalStream.Length + TabImage.Length];
                System.Array.Copy(OriginalStream, Previous, OriginalStream.Length);
                System.Array.Copy(TabImage, 0, Previous, OriginalStream.Length, TabImage.Length);
                OriginalStream = Previous;
            }
            
            CustomMods = GroupHeight.IsFriend;
        }
        
        /// <summary>
        /// Returns the internal array itself, not a copy.
        /// </summary>
        internal TXlsCellRange[] ExpandCapacity()
        {
            return OriginalStream;
        }

        /// <summary>
        /// Adds one to both coordinates, so the address is one-based while the stored row and
        /// column are zero-based.
        /// </summary>
        internal TCellAddress GetLineEnd()
        {
            return new TCellAddress(MethodCache + 1, ContentLoaded + 1);
        }

        /// <summary>
        /// Falls back to 0 whenever the stored index does not point into the range array, including
        /// when there are no ranges.
        /// </summary>
        internal int DeserializeXml()
        {
            if (OriginalStream == null || CustomMods >= OriginalStream.Length || CustomMods < 0) return 0;
            return CustomMods;
        }

        /// <summary>
        /// A null or empty array leaves the state unchanged. A negative row or column is taken from
        /// the first range's top or left. The caller's array is kept by reference.
        /// </summary>
        internal void SetError(TXlsCellRange[] FontColor, int RequestCountry, int HalfAnHour, int ShouldReset)
        {
            if (FontColor == null || FontColor.Length == 0) return;

            if (RequestCountry < 0) MethodCache = FontColor[0].Top;
            else MethodCache = RequestCountry;
            
            if (HalfAnHour < 0) ContentLoaded = FontColor[0].Left;
            else ContentLoaded = HalfAnHour;

            CustomMods = ShouldReset;
            this.OriginalStream = FontColor;
        }
    }

    /// <summary>
    /// Four pane slots, any of which may be null until a record or FindLink fills it.
    /// </summary>
    internal class ChunkType
    {
        private readonly WeatherInfo[] Alternate;

        internal ChunkType()
        {
            this.Alternate = new WeatherInfo[4];
        }
   
        /// <summary>
        /// Deep-copies each slot through WeatherInfo.DeleteNonce, so null slots stay null in the
        /// copy.
        /// </summary>
        internal static ChunkType TestSparse(ChunkType ParsedOperator)
        {
            if (ParsedOperator == null) return null;
            
            ChunkType OldFormat = new ChunkType();
            for (int i = 0; i < OldFormat.Alternate.Length; i++) OldFormat.Alternate[i] = WeatherInfo.DeleteNonce(ParsedOperator.Alternate[i]);

            return OldFormat;
        }

        /// <summary>
        /// Slot order used when summing and writing; each entry's integer value is also the slot
        /// index and the pane byte that gets written.
        /// </summary>
        internal static readonly TPanePosition[] OnTheFly =
            { TPanePosition.UpperLeft, TPanePosition.UpperRight, TPanePosition.LowerLeft, TPanePosition.LowerRight };

        /// <summary>
        /// Adds up the sizes of only the panes that AllJobs would write, using the same
        /// ShouldBeTrue test.
        /// </summary>
        internal long GetAclImpl(LeafDimArray InnerScheduler)
        {
            long Result  = 0;

            for (int i = 0; i < this.Alternate.Length; i ++)
            {
                if (ShouldBeTrue(OnTheFly[i], InnerScheduler))
                    Result += Alternate[(int)OnTheFly[i]].GetValueAsLong();
            }
            return Result;
        }

        /// <summary>
        /// Empty slots and a null MaximumSize are never written. With Inside.ConcreteType set, only
        /// the pane returned by TwoFactor.UpdateByMask qualifies. Without TwoFactor, only the
        /// upper-left pane does. Otherwise TwoFactor.HasRules decides.
        /// </summary>
        internal bool ShouldBeTrue(TPanePosition ExpandedIcon, LeafDimArray MaximumSize)
        {
            if (this.Alternate[(int)ExpandedIcon] == null || MaximumSize == null) return false;
            
            if (MaximumSize.Inside.ConcreteType)
            {
                if (MaximumSize.TwoFactor == null) return false;
                return ExpandedIcon == MaximumSize.TwoFactor.UpdateByMask();
            }

            if (MaximumSize.TwoFactor == null)
            {
                if (ExpandedIcon == TPanePosition.UpperLeft) return true;
                return false;
            }

            return MaximumSize.TwoFactor.HasRules(ExpandedIcon);
        }

        internal void IndexedCall(SqlMessageLog AnotherInt)
        {
            // RawDocuments always yields 0..3, so this check guards only against the cast; the
            // slot is created on first use and later records merge into it.
            int OnTransaction = (int)AnotherInt.RawDocuments; 
            if (OnTransaction < 0 || OnTransaction > 3) return;
            if (Alternate[OnTransaction] == null) Alternate[OnTransaction] = new WeatherInfo();
            Alternate[OnTransaction].GetPdbFileName(AnotherInt);
        }

        /// <summary>
        /// Replaces the chosen pane's selection, creating the slot if needed; a pane outside 0..3
        /// is ignored.
        /// </summary>
        internal void FindLink(TPanePosition BuiltInClient, TXlsCellRange[] TrueExpression, int NextRowKey, int AllVariables, int Exhaust)
        {
            int OnTransaction = (int)BuiltInClient;
            if (OnTransaction < 0 || OnTransaction > 3) return;

            if (Alternate[OnTransaction] == null) Alternate[OnTransaction] = new WeatherInfo();
            
            Alternate[OnTransaction].SetError(TrueExpression, NextRowKey, AllVariables, Exhaust);
        }

        /// <summary>
        /// Shared lookup for the getters below: returns null for an out-of-range pane or an empty
        /// slot, so each getter supplies its own default.
        /// </summary>
        private WeatherInfo OnSending(TPanePosition PublicProperty)
        {
            int OnTransaction = (int)PublicProperty;
            if (OnTransaction < 0 || OnTransaction > 3) return null;
            if (Alternate[OnTransaction] == null) return null;
            return Alternate[OnTransaction];
        }

        internal TXlsCellRange[] TestSkip(TPanePosition DomainWildcard)
        {
            WeatherInfo ProxyObject = OnSending(DomainWildcard);
            if (ProxyObject == null) return null;
            return ProxyObject.ExpandCapacity();
        }

        internal TCellAddress TestFindModulo(TPanePosition BaseText)
        {
            WeatherInfo ProxyObject = OnSending(BaseText);
            if (ProxyObject == null) return null;
            return ProxyObject.GetLineEnd();
        }

        internal int TestAssignment(TPanePosition HttpConflict)
        {
            WeatherInfo ProxyObject = OnSending(HttpConflict);
            if (ProxyObject == null) return 0;
            return ProxyObject.DeserializeXml();
        }

        /// <summary>
        /// Writes each qualifying pane in OnTheFly order, passing the pane's numeric value as the
        /// pane byte of its chunks.
        /// </summary>
        internal void AllJobs(MessageOpcode ExpiresIn, AMapEntry IsCustom, LeafDimArray CatchClauses)
        {
            for (int i = 0; i < this.Alternate.Length; i++)
            {
                if (ShouldBeTrue(OnTheFly[i], CatchClauses))
                {
                    byte FastModInsert = (byte)OnTheFly[i];
                    Alternate[(int)OnTheFly[i]].Redraw(ExpiresIn, IsCustom, FastModInsert);
                }
            }
        }

        /// <summary>
        /// Only the last slot is written here; an empty last slot means nothing is written.
        /// </summary>
        internal void RadioToggle(DailyCalendar VerticalOffset, AttributeBlock FontSize)
        {
            //We take the last one.
            WeatherInfo r = this.Alternate[this.Alternate.Length - 1];
            if (r == null) return;
            r.GenBodyCode(VerticalOffset, FontSize);
        }

        /// <summary>
        /// Moves the selection between the last slot and the first and clears every other slot, so
        /// afterward only one slot holds the object. When true, the last slot goes to the first;
        /// when false, the first goes to the last.
        /// </summary>
        internal void NoTimeout(bool RootNode)
        {
            if (RootNode)
            {
                this.Alternate[0] = this.Alternate[this.Alternate.Length - 1];
                for (int i = 1; i < this.Alternate.Length; i++) this.Alternate[i] = null;
            }
            else
            {
                this.Alternate[this.Alternate.Length - 1] = this.Alternate[0];
                for (int i = 0; i < this.Alternate.Length - 1; i++) this.Alternate[i] = null;

            }
        }

    }
}
