/*
 * Checks the items around a position against three sequences of SetupFixture classes and, if they
 * match, hands the LeafProc records to ReadXmlDoc or ParseRoot. ForwardChar3, GetModuleList,
 * RuleSet and ShowPreview size the arrays, and the matching setters fill them; all of this must
 * happen before any match call. HandleInclude does the shared check: it walks VariantBool forward
 * from position 0, Alternate backward from -1, and MaxRetries forward from just past the last
 * VariantBool match. Items for which TestAddSet returns true are stepped over without using up a
 * fixture.
 */
using System;

namespace FlexCel.Pdf
{
	internal class GeoNearStats : DisposeHandler
    {
        private SetupFixture[] Alternate;
        private SetupFixture[] VariantBool;
        private SetupFixture[] MaxRetries;
        private LeafProc[] SavedProcesses;
        internal void ForwardChar3(int IsReadyForSend)
        {
            Alternate = new SetupFixture[IsReadyForSend];
        }
        internal void GetModuleList(int WhereKeyword)
        {
            VariantBool = new SetupFixture[WhereKeyword];
        }
        internal void RuleSet(int Capped)
        {
            MaxRetries = new SetupFixture[Capped];
        }
        /// <summary>
        /// Each setter writes straight into an array made by its sizing method, so the sizing
        /// method must run first with a large enough count.
        /// </summary>
        internal void RepeatTest2(int Component1, SetupFixture ToolLayer)
        {
            Alternate[Component1] = ToolLayer;
        }
        internal void FindParents(int InvalidDSig, SetupFixture NominalType)
        {
            VariantBool[InvalidDSig] = NominalType;
        }
        internal void EnsureNoHoles(int OrderType, SetupFixture Threshold)
        {
            MaxRetries[OrderType] = Threshold;
        }
        internal void ShowPreview(int CurrentSize)
        {
            SavedProcesses = new LeafProc[CurrentSize];
        }
        internal void ParseTimeSpan(int Opener, LeafProc UselessOption2)
        {
            SavedProcesses[Opener] = UselessOption2;
        }
        public override bool NotReachable(IconBarMargin BrokerID, TypeCast FontSize, int ExampleText, Int32Enum Int32N, ushort DockItem)
        {
            int IncludeTest;
            if (!this.HandleInclude(BrokerID, Int32N, DockItem, out IncludeTest))
            {
                return false;
            }

            // IncludeTest + 1 is the first position after the last VariantBool match, and it
            // becomes the start position for the LeafProc records.
            this.ReadXmlDoc(this.SavedProcesses, BrokerID, FontSize, ExampleText, IncludeTest + 1, Int32N);
            return true;
        }

        public override bool IsWhitespace(IconBarMargin HistorySize, TypeCast NSDiag, int LastResult, int[] InvertedList, int AsOfUtc, Int32Enum AutoLoggerName, ushort NonceContext)
        {
            int IncludeTest;
            if (!this.HandleInclude(HistorySize, AutoLoggerName, NonceContext, out IncludeTest))
            {
                return false;
            }

            // Unlike NotReachable, this passes ParseRoot the number of VariantBool classes rather
            // than the matched end position, together with InvertedList and AsOfUtc.
            this.ParseRoot(this.SavedProcesses, HistorySize, NSDiag, LastResult, this.VariantBool.Length, InvertedList, AsOfUtc, AutoLoggerName);
            return true;
        }

        /// <summary>
        /// InfoMessages ends as the position of the last item matched by VariantBool, or -1 when
        /// VariantBool is empty. VariantBool is not checked for null and must be set. Alternate and
        /// MaxRetries may stay null, which means no requirement.
        /// </summary>
        private bool HandleInclude(IconBarMargin OperationType, Int32Enum IsAmbiguous, ushort Include, out int InfoMessages)
        {
            InfoMessages = -1;
            {
                int NewIncr = 0;
                // NewIncr counts matched fixtures and InfoMessages counts visited positions. For
                // example, with two fixtures and the item at position 1 skipped, positions 0 and 2
                // are tested and InfoMessages ends at 2.
                while (NewIncr < this.VariantBool.Length)
                {
                    InfoMessages += 1;
                    // If Positive returns true for the position, the match fails before that item
                    // is read.
                    if (OperationType.Positive(InfoMessages))
                    {
                        return false;
                    }

                    unchecked
                    {
                        ushort IstOffer = OperationType.StaleQueries(InfoMessages);
                        // A skipped item advances the position but leaves NewIncr unchanged, so
                        // the same fixture is tried on the next item.
                        if (!IsAmbiguous.TestAddSet(IstOffer, Include))
                        {
                            if (this.VariantBool[NewIncr].Normalize(IstOffer) < 0)
                            {
                                return false;
                            }

                            NewIncr += 1;
                        }
                    }
                }
            }

            if (this.Alternate != null)
            {
                int ResultOf = 0;
                {
                    int NewIncr = 0;
                    while (NewIncr < this.Alternate.Length)
                    {
                        // Decrementing before use makes the first backward position -1, the item
                        // just before the start.
                        ResultOf -= 1;
                        if (OperationType.Positive(ResultOf))
                        {
                            return false;
                        }

                        unchecked
                        {
                            ushort IstOffer = OperationType.StaleQueries(ResultOf);
                            if (!IsAmbiguous.TestAddSet(IstOffer, Include))
                            {
                                if (this.Alternate[NewIncr].Normalize(IstOffer) < 0)
                                {
                                    return false;
                                }

                                NewIncr += 1;
                            }
                        }
                    }
                }
            }

            if (this.MaxRetries != null)
            {
                // Starting from InfoMessages makes the first lookahead position the one right
                // after the last VariantBool match, for example 3 in the trace above.
                int Built = InfoMessages;
                {
                    int NewIncr = 0;
                    while (NewIncr < this.MaxRetries.Length)
                    {
                        Built += 1;
                        if (OperationType.Positive(Built))
                        {
                            return false;
                        }

                        unchecked
                        {
                            ushort IstOffer = OperationType.StaleQueries(Built);
                            if (!IsAmbiguous.TestAddSet(IstOffer, Include))
                            {
                                if (this.MaxRetries[NewIncr].Normalize(IstOffer) < 0)
                                {
                                    return false;
                                }

                                NewIncr += 1;
                            }
                        }
                    }
                }
            }

            return true;
        }
	}
}
