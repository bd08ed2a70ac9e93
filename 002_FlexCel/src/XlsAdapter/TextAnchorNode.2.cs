/*
 * Keeps a list of non-overlapping T ranges sorted by start, each covering keys
 * MajorVersion..MasterColumns inclusive within 0..Sending. Lookups binary-search the starts and
 * then check the preceding range's end. UpdateValue writes a range, cutting or splitting whatever
 * it overlaps through ShouldContain, and joins neighbours when RShiftByte allows. Other methods
 * clear spans, delete or insert keys while shifting later ranges, move or copy single keys, and
 * walk a span filling its gaps. Pieces that are split off are made with GetByNumber.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class TextAnchorNode<T> where T: CV_Column, new()
    {

        /// <summary>
        /// Largest key a range may reach: UpdateValue clamps ends to it, and lookups reject keys
        /// above it.
        /// </summary>
        private int Sending; //Is not a real count.
        private List<T> PreserveSig;

        public TextAnchorNode(int Declaration)
        {

            Sending = Declaration;
            PreserveSig = new List<T>();

        }
        /// <summary>
        /// Binary search on MajorVersion. It returns the index of an exact start match, or else
        /// -(insertion point + 1), which equals the bitwise complement of the insertion point.
        /// </summary>
        private int ParseFile(int SaveAll)
        {
            int ReducedCount = 0;
            int Processed = PreserveSig.Count - 1;
            while (ReducedCount <= Processed)
            {
                int Checkpoint = (ReducedCount + Processed) / 2;
                int HubPatternList = PreserveSig[Checkpoint].MajorVersion;
                if (HubPatternList < SaveAll)
                {
                    ReducedCount = Checkpoint + 1;
                }
                else if (HubPatternList > SaveAll)
                {
                    Processed = Checkpoint - 1;
                }
                else return Checkpoint;
            }
            return -(ReducedCount + 1);
        }

        /// <summary>
        /// Finds the next range mantaining the key's order. Returns null if none
        /// </summary>
        /// <param name="CaseToken">key to find.</param>
        internal T AddEventsRange(int CaseToken, out int Capped)
        {
            Capped = 0;
            if (CaseToken < 0 || CaseToken > Sending) return null;
            Capped = ParseFile(CaseToken);
            if (Capped >= 0)
            {
                return PreserveSig[Capped];
            }
            // This gives the last range starting before the key, or -1. With starts 0, 10 and 20
            // and key 15, ParseFile gives -3, so Capped is 1, and the range starting at 10 is
            // returned if it ends at 15 or later.
            Capped = ~Capped - 1; //optimization.
            if (Capped >= 0 && Capped < PreserveSig.Count && PreserveSig[Capped].MajorVersion <= CaseToken && PreserveSig[Capped].MasterColumns >= CaseToken) return PreserveSig[Capped];
            return null;
        }

        /// <summary>
        /// Writes IsNullableType over the keys it spans, clamped to 0..Sending. When it is joined
        /// with a neighbour, the list keeps that neighbour object instead of the given one.
        /// </summary>
        internal void UpdateValue(T IsNullableType)
        {
            if (IsNullableType.MajorVersion < 0)
            {
                IsNullableType.MajorVersion = 0;
            }

            if (IsNullableType.MasterColumns > Sending)
            {
                IsNullableType.MasterColumns = Sending;
            }
            int SelectCount;
            // SelectCount becomes the index of the range holding the start, or of the last range
            // before it. The two checks below look at that slot and the one before it for a range
            // ending exactly at start - 1 that RShiftByte accepts, and adopt it as WasValue.
            T WasValue = AddEventsRange(IsNullableType.MajorVersion, out SelectCount);
            //search for ranges to merge.
            if (SelectCount >= 0 && PreserveSig[SelectCount].MasterColumns == IsNullableType.MajorVersion - 1)
            {
                //Try merge with previos range:
                if (PreserveSig[SelectCount].RShiftByte(IsNullableType))
                {
                    WasValue = PreserveSig[SelectCount];
                }
            }

            if (SelectCount >= 1 && PreserveSig[SelectCount - 1].MasterColumns == IsNullableType.MajorVersion - 1)
            {
                //Try merge with next range:
                if (PreserveSig[SelectCount - 1].RShiftByte(IsNullableType))
                {
                    SelectCount--;
                    WasValue = PreserveSig[SelectCount];
                }
            }

            // If the new range can join WasValue, WasValue extends its end and becomes the range
            // the cleanup works from. Otherwise the overlapped range is cut, and the new one is
            // inserted right after SelectCount.
            if (IsNullableType.RShiftByte(WasValue))
            {
                WasValue.MasterColumns = System.Math.Max(WasValue.MasterColumns, IsNullableType.MasterColumns);
                IsNullableType = WasValue;
            }
            else
            {
                if (WasValue != null)
                {
					ShouldContain(WasValue, ref SelectCount, IsNullableType.MajorVersion, IsNullableType.MasterColumns); 
                }

                SelectCount++;
                PreserveSig.Insert(SelectCount, IsNullableType);
            }


            //delete all ranges contained in this range.
            int Space = SelectCount + 1;
            // Drops following ranges that end within the new one. The first range reaching past it
            // is joined when RShiftByte allows, or else its start moves to the new end + 1, and it
            // is dropped if that empties it. The scan stops there because later ranges start
            // further right.
            while (Space < PreserveSig.Count)
            {
                if (PreserveSig[Space].MasterColumns <= IsNullableType.MasterColumns)
                {
                    PreserveSig.RemoveAt(Space);
                }
                else
                {
                    if (PreserveSig[Space].MajorVersion <= IsNullableType.MasterColumns + 1)
                    {
                        if (PreserveSig[Space].RShiftByte(IsNullableType))
                        {
                            IsNullableType.MasterColumns = PreserveSig[Space].MasterColumns;
                            PreserveSig.RemoveAt(Space);
                        }
                        else
                        {
                            PreserveSig[Space].MajorVersion = IsNullableType.MasterColumns + 1;
                            if (PreserveSig[Space].MasterColumns < PreserveSig[Space].MajorVersion)
                            {
                                PreserveSig.RemoveAt(Space);
                            }
                        }
                    }
                    break;
                }
            }
        }

        internal T IListClear(int Value)
        {
            int RegDateFormat;
            return AddEventsRange(Value, out RegDateFormat);
        }

        internal T SwitchMode2(int SyncingFolder)
        {
            return PreserveSig[SyncingFolder];
        }

        internal int ListItemText { get { return PreserveSig.Count; } }

        internal void DoSave()
        {
            PreserveSig.Clear();
        }

        /// <summary>
        /// Deletes NewImageHeight keys from NumberOfHits and shifts later ranges down. With Sending
        /// 100, deleting 8..12 splits [5,20] into [5,7] and [13,20]. The tail shifts to [8,15],
        /// and, if RShiftByte accepts, it joins [5,7] as [5,15].
        /// </summary>
        internal void UpdateReserved(int NumberOfHits, int NewImageHeight)
        {
            int HttpStatus = NumberOfHits + NewImageHeight - 1;
            int FilterCurrency;
            T GetLo = AddEventsRange(NumberOfHits, out FilterCurrency);
            if (GetLo != null)
            {
				ShouldContain(GetLo, ref FilterCurrency, NumberOfHits, HttpStatus); 
            }

            //delete all ranges contained in script range.
            int RegisterWord = 0;
            // In sorted, non-overlapping ranges the ends increase, so the ranges ending inside the
            // deleted keys sit contiguously after FilterCurrency and go in one RemoveRange.
            for (int Icon = FilterCurrency + 1; Icon < PreserveSig.Count; Icon++)
            {
                if (PreserveSig[Icon].MasterColumns <= HttpStatus)
                {
                    RegisterWord++;
                }
                else
                {
                    if (PreserveSig[Icon].MajorVersion <= Sending)
                    {
                        PreserveSig[Icon].MajorVersion -= NewImageHeight;
                    }
                    // A range that began inside the deleted keys would land before NumberOfHits
                    // after the shift, so its start is clamped there.
                    if (PreserveSig[Icon].MajorVersion < NumberOfHits) PreserveSig[Icon].MajorVersion = NumberOfHits;
                    if (PreserveSig[Icon].MasterColumns < Sending - 1) //last scan is not changed.
                    {
                        PreserveSig[Icon].MasterColumns -= NewImageHeight;
                    }
                }
            }

            if (RegisterWord > 0) PreserveSig.RemoveRange(FilterCurrency + 1, RegisterWord);

            if (FilterCurrency >= 0 && FilterCurrency + 1 < PreserveSig.Count && PreserveSig[FilterCurrency].MasterColumns + 1 == PreserveSig[FilterCurrency + 1].MajorVersion)
            {
                if (PreserveSig[FilterCurrency].RShiftByte(PreserveSig[FilterCurrency + 1]))
                {
                    //merge with next merge.
                    PreserveSig[FilterCurrency].MasterColumns = PreserveSig[FilterCurrency + 1].MasterColumns;
                    PreserveSig.RemoveAt(FilterCurrency + 1);
                }
            }
        }

        /// <summary>
        /// Opens TrueStatement keys at ProviderHelper by shifting every range from that key on. A
        /// range straddling the key is split: inserting 3 at 10 turns [5,20] into [5,9] and
        /// [13,23].
        /// </summary>
        internal void ReadBString(int ProviderHelper, int TrueStatement)
        {
            int TermTimeVin;
            T PackTypes = AddEventsRange(ProviderHelper, out TermTimeVin);

            //cut range.
            if (PackTypes != null)
            {
                if (PackTypes.MajorVersion < ProviderHelper)
                {
                    T Version = (T) PackTypes.GetByNumber();
                    Version.MajorVersion = ProviderHelper;
                    PreserveSig.Insert(TermTimeVin + 1, Version);
                    PackTypes.MasterColumns = ProviderHelper - 1;
                }
                else
                {
                    // A range that starts exactly at ProviderHelper is shifted whole, so the loop
                    // bound moves back to include it.
                    TermTimeVin--;
                }
            }

            //update all existing ranges.
            for (int Aspell = PreserveSig.Count - 1; Aspell > TermTimeVin; Aspell--)
            {
                PreserveSig[Aspell].MajorVersion += TrueStatement;
                PreserveSig[Aspell].MasterColumns += TrueStatement;
            }
        }

        /// <summary>
        /// Appends GetByNumber copies of every range in OrderbyToken after any existing ones;
        /// Sending is not taken from it.
        /// </summary>
        internal void Inequality(TextAnchorNode<T> OrderbyToken)
        {
            for (int PropertyParameters = 0; PropertyParameters < OrderbyToken.ListItemText; PropertyParameters++)
            {
                PreserveSig.Add((T)OrderbyToken.SwitchMode2(PropertyParameters).GetByNumber());
            }
        }

        /// <summary>
        /// Fills struct with range between key1 and key2. addCached is executed for all the calculated ranges.
        /// </summary>
        internal void ReadBlobIndex(int IsAddOn, int PresetValues, System.Action<T> CacheManager, System.Func<int, int, T> TotalLength)
        {
            // Walks keys IsAddOn..PresetValues piece by piece. A gap gets TotalLength(start, end),
            // ending before the next range. An existing range gives a copy clipped to the walk.
            // Each non-null piece goes to CacheManager, then to UpdateValue. For example, with
            // [3,5], [9,12], keys 0..10 and no joins, TotalLength gets (0,2) and (6,8).
            int ProcessMemberAdded;
            T Pot = AddEventsRange(IsAddOn, out ProcessMemberAdded);
            int Char = IsAddOn;
            while (Char <= PresetValues)
            {
                int Ranges;
                T Begin;
                if (Pot == null)
                {
                    if (ProcessMemberAdded + 1 < ListItemText)
                    {
                        Ranges = System.Math.Min(PreserveSig[ProcessMemberAdded + 1].MajorVersion - 1, PresetValues);
                    }
                    else
                    {
                        Ranges = PresetValues;
                    }

                    Begin = TotalLength(Char, Ranges);
                }
                else
                {
                    Ranges = System.Math.Min(Pot.MasterColumns, PresetValues);
                    Begin = (T) Pot.GetByNumber();
                    Begin.MajorVersion = Char;
                    Begin.MasterColumns = Ranges;
                }

                if (Begin != null)
                {
                    CacheManager(Begin);
                    UpdateValue(Begin);

                    //This is a patch for when _ranges contain pointers to tables before fromKey. (like from key1 to key3 with key2 <> null)
                    if (ProcessMemberAdded >= PreserveSig.Count) ProcessMemberAdded = PreserveSig.Count - 1;
                    // UpdateValue may insert, remove or join ranges, so the index is moved back
                    // onto the last range that starts at or before Char.
                    for (; ProcessMemberAdded > 0 && PreserveSig[ProcessMemberAdded].MajorVersion > Char; ProcessMemberAdded--)
                    {
                    }
                    for (; ProcessMemberAdded + 1 < PreserveSig.Count && PreserveSig[ProcessMemberAdded + 1].MajorVersion <= Char; ProcessMemberAdded++)
                    {
                    }
                }

                Char = Ranges + 1;
                // The next piece reuses an existing range only if one starts exactly at Char;
                // otherwise Char begins a gap.
                if (ProcessMemberAdded + 1 >= PreserveSig.Count || Char < PreserveSig[ProcessMemberAdded + 1].MajorVersion)
                {
                    Pot = null;
                }
                else
                {
                    ProcessMemberAdded++;
                    Pot = PreserveSig[ProcessMemberAdded];
                }
            }
        }

        /// <summary>
        /// Clears keys ChildrenTokens..FontWeight. It cuts the range holding the first key, removes
        /// the following ranges that end inside the span, and raises the next range's start past
        /// FontWeight.
        /// </summary>
        internal void GetTokenName(int ChildrenTokens, int FontWeight)
        {
            int AssignToken;
            T ShareToken = AddEventsRange(ChildrenTokens, out AssignToken);
			if (ShareToken != null)
            {
                ShouldContain(ShareToken, ref AssignToken, ChildrenTokens, FontWeight);
            }

            AssignToken++;
            int RegisterWord = 0;
            for (int Icon = AssignToken; Icon < PreserveSig.Count; Icon++)
            {
                if (PreserveSig[Icon].MasterColumns <= FontWeight) RegisterWord++;
                else break;
            }

            if (RegisterWord > 0) PreserveSig.RemoveRange(AssignToken, RegisterWord);

            if (AssignToken >= PreserveSig.Count) return;
            ShareToken = PreserveSig[AssignToken];

            if (ShareToken.MajorVersion < FontWeight + 1) ShareToken.MajorVersion = FontWeight + 1;
        }

        /// <summary>
        /// Cuts keys CloseInput..SubProperty2 out of AutoIndexId at ColumnTemplate. If the range
        /// starts earlier, it keeps its head, and a tail beyond SubProperty2 is inserted after it.
        /// Otherwise its start moves past the span, or the range is removed, and ColumnTemplate
        /// drops by one. Either way, ColumnTemplate + 1 is where a range for the span belongs.
        /// </summary>
        private void ShouldContain(T AutoIndexId, ref int ColumnTemplate, int CloseInput, int SubProperty2)
        {
            if (AutoIndexId.MajorVersion < CloseInput)
            {
                if (AutoIndexId.MasterColumns > SubProperty2)
                {
                    T Version = (T) AutoIndexId.GetByNumber();
                    Version.MajorVersion = SubProperty2 + 1;
                    PreserveSig.Insert(ColumnTemplate + 1, Version);
                }
                AutoIndexId.MasterColumns = CloseInput - 1; //cut range.
            }
            else
            {
                if (AutoIndexId.MasterColumns > SubProperty2)
                {
                    AutoIndexId.MajorVersion = SubProperty2 + 1; //cut range.
                }
                else
                {
                    PreserveSig.RemoveAt(ColumnTemplate);
                }
                ColumnTemplate = ColumnTemplate - 1;
            }
        }

        /// <summary>
        /// Moves the value at RegisterMap onto the single key CatchToken, or clears CatchToken when
        /// RegisterMap has no range, and then clears RegisterMap. If CatchToken is outside
        /// 0..Sending, only RegisterMap is cleared.
        /// </summary>
        internal void AddRequired(int RegisterMap, int CatchToken)
        {
            //we just need to cut so all values are reset
            T OringType = IListClear(RegisterMap);
            if (CatchToken >= 0 && CatchToken <= Sending)
            {
                if (OringType == null)
                {
                    GetTokenName(CatchToken, CatchToken);
                }
                else
                {
                    //we need to cut both sides.
                    T Value = (T)OringType.GetByNumber();
                    Value.MajorVersion = CatchToken;
                    Value.MasterColumns = CatchToken;
                    UpdateValue(Value);
                }
            }
            GetTokenName(RegisterMap, RegisterMap);
        }

        /// <summary>
        /// Copies the value at TraceLevel onto the single key RouteResolver without clearing
        /// TraceLevel. If TraceLevel has no range, RouteResolver is cleared, and an out-of-range
        /// RouteResolver changes nothing.
        /// </summary>
        internal void Magnitude(int TraceLevel, int RouteResolver)
        {
            T DebugLevelIn = IListClear(TraceLevel);
            if (RouteResolver < 0 || RouteResolver > Sending) return;
            if (DebugLevelIn != null)
            {
                T Value = (T)DebugLevelIn.GetByNumber();
                Value.MajorVersion = RouteResolver;
                Value.MasterColumns = RouteResolver;
                UpdateValue(Value);
            }
            else
            {
                GetTokenName(RouteResolver, RouteResolver);
            }
        }
    }
}
