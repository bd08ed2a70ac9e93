/*
 * Passes a value from IsSet to TryAppend at position 0, chosen by the first item's AuthRequest
 * index. This happens only when the items before and after that item match the SetupFixture
 * sequences. NewOid, ConcatTrees and MD5BigDataTest size the arrays, and SetWatermark, TestIntCtor
 * and RefreshHandler fill them. SecurityType and AbsoluteRadio may be left null to impose no
 * context.
 */
using System;


namespace FlexCel.Pdf
{
	internal class SessionState : Asserts
    {
        private SetupFixture[]  SecurityType;
        private SetupFixture[] AbsoluteRadio;
        /// <summary>
        /// IsSet runs parallel to the AuthRequest order, so entry i is used for the item whose
        /// index is i.
        /// </summary>
        private ushort[] IsSet;
        internal void NewOid(int RecordCount)
        {
            SecurityType = new SetupFixture[RecordCount];
        }
        internal void ConcatTrees(int StartColumn)
        {
            AbsoluteRadio = new SetupFixture[StartColumn];
        }
        internal void SetWatermark(int OldReference, SetupFixture Signum)
        {
            SecurityType[OldReference] = Signum;
        }
        internal void TestIntCtor(int Supported, SetupFixture LoadedScripts)
        {
            AbsoluteRadio[Supported] = LoadedScripts;
        }
        internal void MD5BigDataTest(int ServiceClient)
        {
            IsSet = new ushort[ServiceClient];
        }
        internal void RefreshHandler(int RenderContext, ushort RequiredText)
        {
            IsSet[RenderContext] = RequiredText;
        }
        public override bool NotReachable(IconBarMargin EraseSelection, TypeCast WideSpaceWidth, int ShowVersion, Int32Enum PropInt, ushort CallLocation)
        {
            // The index is checked first, so an uncovered or out-of-range item fails before any
            // context is examined.
            int LookFor = this.AuthRequest.Normalize(EraseSelection.StaleQueries(0));
            if (LookFor < 0 || LookFor >= this.IsSet.Length)
            {
                return false;
            }

            if (!this.CreateCommands(EraseSelection, PropInt, CallLocation))
            {
                return false;
            }

            ushort FirstDim = this.IsSet[LookFor];
            EraseSelection.TryAppend(0, FirstDim);
            return true;
        }

        /// <summary>
        /// Works like the backward and lookahead passes of GeoNearStats.HandleInclude: SecurityType
        /// is compared backward from position -1 and AbsoluteRadio forward from position 1.
        /// </summary>
        private bool CreateCommands(IconBarMargin JoinExpression, Int32Enum MaxValueCount, ushort WarningAssert)
        {
            if (this.SecurityType != null)
            {
                int ReverseBits_MASK = 0;
                {
                    int NewIncr = 0;
                    while (NewIncr < this.SecurityType.Length)
                    {
                        // ReverseBits_MASK goes -1, -2, and so on, so SecurityType[0] is compared
                        // with the nearest earlier item.
                        ReverseBits_MASK -= 1;
                        if (JoinExpression.Positive(ReverseBits_MASK))
                        {
                            return false;
                        }

                        unchecked
                        {
                            ushort IstOffer = JoinExpression.StaleQueries(ReverseBits_MASK);
                            // Items for which TestAddSet returns true are passed over: the
                            // position moves on but the same fixture is tried again. For example,
                            // if position -1 is skipped, SecurityType[0] is tested at -2.
                            if (!MaxValueCount.TestAddSet(IstOffer, WarningAssert))
                            {
                                if (this.SecurityType[NewIncr].Normalize(IstOffer) < 0)
                                {
                                    return false;
                                }

                                NewIncr += 1;
                            }
                        }
                    }
                }
            }

            if (this.AbsoluteRadio != null)
            {
                int CodedData = 0;
                {
                    int NewIncr = 0;
                    while (NewIncr < this.AbsoluteRadio.Length)
                    {
                        // Counting from 1 skips the input item itself at position 0.
                        CodedData += 1;
                        // If Positive returns true for the position, the whole check fails.
                        if (JoinExpression.Positive(CodedData))
                        {
                            return false;
                        }

                        unchecked
                        {
                            ushort IstOffer = JoinExpression.StaleQueries(CodedData);
                            if (!MaxValueCount.TestAddSet(IstOffer, WarningAssert))
                            {
                                if (this.AbsoluteRadio[NewIncr].Normalize(IstOffer) < 0)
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
