/*
 * Context-sensitive sequence matching, plus the value mappers it can apply.
 * ViewModel5.SerializeType checks an input pattern forward from a start position. It then checks
 * an optional pattern backward before that position and an optional lookahead after it, stepping
 * over positions that MaskAvg marks. When mapping is enabled, each compared element first goes
 * through a MethodCore. GeneralItemDto maps by offset into an array and SeatTypeName by binary
 * search over ranges; both give 0 when nothing applies.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
internal class ViewModel5
        {
            public ushort[] SwitchPart;
            public ushort[] SetOnly;
            public ushort[] RunnerRaw;
            public LeafPreComp[] LogicalAnd;

            /// <summary>
            /// The out length covers only the input part; the backward and lookahead parts gate the
            /// match without adding to it.
            /// </summary>
            internal bool SerializeType(MailService TestDataFile, int IsPreserveSig, MethodCore InputPolicy, MethodCore IsExplicit, MethodCore PurgeStorage, bool CompletedTask, CloudsEffect AskForContent, ushort Decimal1, out int IsOnProvider)
            {
                IsOnProvider = 0;
                if (TestDataFile.ResponseRead(IsPreserveSig + SetOnly.Length - 1)) return false;
                int bIndex = 0;
                int iStr = IsPreserveSig - 1;
                while (bIndex < SetOnly.Length)
                {
                    ++iStr;
                    if (TestDataFile.ResponseRead(iStr)) return false;
                    ushort ch = TestDataFile.GetIndexer(iStr); if (!AskForContent.MaskAvg(ch, Decimal1))
                    {
                        // With CompletedTask set, a null mapper fails the match instead of
                        // comparing the raw element.
                        if (CompletedTask)
                        {
                            if (IsExplicit == null) return false;
                            ch = IsExplicit.Serbian(ch);
                        }
                        if (SetOnly[bIndex] != ch) return false;
                        bIndex++;
                    }
                }

                if (SwitchPart != null)
                {
                    bIndex = 0;
                    // The backward check starts two positions before IsPreserveSig, so with
                    // IsPreserveSig 1 the first compared index is -1.
                    var iBackStr = IsPreserveSig - 1;
                    while (bIndex < SwitchPart.Length)
                    {
                        --iBackStr;
                        if (TestDataFile.ResponseRead(iBackStr)) return false;
                        ushort ch = TestDataFile.GetIndexer(iBackStr);
                        if (!AskForContent.MaskAvg(ch, Decimal1))
                        {
                            if (CompletedTask)
                            {
                                if (InputPolicy == null) return false;
                                ch = InputPolicy.Serbian(ch);
                            }
                            if (SwitchPart[bIndex] != ch) return false;
                            bIndex++;
                        }
                    }
                }
                if (RunnerRaw != null)
                {
                    if (TestDataFile.ResponseRead(IsPreserveSig + SetOnly.Length + RunnerRaw.Length - 1)) return false;

                    // The lookahead starts right after the last matched input position, which is
                    // already past any skipped ones.
                    int iFS = iStr;
                    bIndex = 0;
                    while (bIndex < RunnerRaw.Length)
                    {
                        ++iFS;
                        if (TestDataFile.ResponseRead(iFS)) return false;
                        ushort ch = TestDataFile.GetIndexer(iFS);
                        if (!AskForContent.MaskAvg(ch, Decimal1))
                        {
                            if (CompletedTask)
                            {
                                if (PurgeStorage == null) return false;
                                ch = PurgeStorage.Serbian(ch);
                            }
                            if (RunnerRaw[bIndex] != ch) return false;
                            bIndex++;
                        }
                    }
                }

                // Example: IsPreserveSig 1, a two-element SetOnly and no skips leave iStr at 2,
                // giving a length of 3 that counts position 0.
                IsOnProvider = iStr - IsPreserveSig + 2;
                return true;
            }
        }

internal abstract class MethodCore
        {
            internal abstract ushort Serbian(ushort ConnectTimeout);
                    }
internal class GeneralItemDto : MethodCore
        {
                        internal ushort Startsym;
            internal ushort[] ParentModule;

            internal void AppendCookie(int NewEndTime) => ParentModule = new ushort[NewEndTime];
                internal void CreateILAst(int Changed, ushort ParentElement) => ParentModule[Changed] = ParentElement;
            /// <summary>
            /// With Startsym 10 and three entries, 11 yields ParentModule[1], while 9 and 13 both
            /// yield 0, the same as a stored 0.
            /// </summary>
            internal override ushort Serbian(ushort StockCount)
            {
                if (StockCount < Startsym || StockCount - Startsym >= ParentModule.Length) return 0;
                return ParentModule[StockCount - Startsym];
            }
        }

/// <summary>
/// An inclusive range from WriteOnly to Connector, with NodeStatus as the value returned for it.
/// </summary>
internal struct TileEffect
        {
            public ushort WriteOnly, Connector;
            public ushort NodeStatus;
            public TileEffect(ushort PrivateData, ushort NavigateUri, ushort ButtonWidget) { WriteOnly = PrivateData; Connector = NavigateUri; NodeStatus = ButtonWidget; }
        }

internal class OrderExpired : IComparer<TileEffect>
        {
            /// <summary>
            /// Overlapping ranges compare equal, so a one-value probe equals the range that
            /// contains it.
            /// </summary>
            public int Compare(TileEffect ResourceId, TileEffect IsLocked)
            {

                if (ResourceId.Connector < IsLocked.WriteOnly) return -1;
                if (IsLocked.Connector < ResourceId.WriteOnly) return 1;

                return 0;
            }

            public static OrderExpired PreviousCount = new OrderExpired();
        }

internal class SeatTypeName : MethodCore
        {
            private TileEffect[] ScrollPause;

            internal void VisitChildren(int HasConstraints)
                    => ScrollPause = new TileEffect[HasConstraints];

            internal void BuildAssembly(int TimeAcquiring, ushort CreatedOn, ushort Postal, ushort ZoomOut)
                    => ScrollPause[TimeAcquiring] = new TileEffect(CreatedOn, Postal, ZoomOut);

            internal override ushort Serbian(ushort NotLike)
            {
                TileEffect te = new TileEffect(NotLike, NotLike, 0);
                // ScrollPause must be sorted with no overlaps. With ranges 5..9 and 20..25,
                // probing 22 finds the second range, while probing 12 misses and yields 0.
                int ret = Array.BinarySearch(ScrollPause, te, OrderExpired.PreviousCount);
                if (ret < 0) return 0;

                return ScrollPause[ret].NodeStatus;
            }
                    }
}
