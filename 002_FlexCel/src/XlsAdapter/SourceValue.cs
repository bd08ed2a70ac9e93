/*
 * Base for records that may own a FieldSpec of child records, kept in Hseparator3 and set through
 * BindInt64. Writing, sizing and copying extend the HexFixture behaviour to include those
 * children, and the generic lookups search them by type. Plain copying through TestEditRed is
 * refused while children exist, so ParsePaths is the copy path for such records.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
        internal abstract class SourceValue : HexFixture
        {
            /// <summary>
            /// Null when the record has no children; every member checks for this before using it.
            /// </summary>
            protected FieldSpec Hseparator3;

            internal SourceValue(int FileSummaries)
                : base(FileSummaries, null, null)
            {
            }

            internal FieldSpec ResourceId
            {
                get { return Hseparator3; }
            }

            internal void BindInt64(FieldSpec IncludeGym)
            {
                Hseparator3 = IncludeGym;
            }

            internal override void FindTool(JReMatcher FirstRecord, CompletionData AdjustTime, int MetaReadRole)
            {
                base.FindTool(FirstRecord, AdjustTime, MetaReadRole);
                if (Hseparator3 != null)
                {
                    // Children are written right after this record, in index order.
                    int n = Hseparator3.LoadedSchemas;
                    for (int i = 0; i < n; i = checked(i + 1))
                    {
                        Hseparator3[i].FindTool(FirstRecord, AdjustTime, MetaReadRole);
                    }
                }
            }

    
        protected override TheBuildMethod TestEditRed(FakePolicy3 StaticProperty)
            {
                // Records with children raise an internal error here; ParsePaths is the copy to
                // use for them.
                if (Hseparator3 != null) XlsMessages.ThrowException(XlsErr.ErrInternal);

                return base.TestEditRed(StaticProperty);
            }

            internal virtual TheBuildMethod ParsePaths(JsonConvert OperationState, FakePolicy3 MailSourceType)
            {
                SourceValue ret = (SourceValue)base.TestEditRed(MailSourceType);
                if (Hseparator3 != null)
                {
                    // The copy gets the FieldSpec returned by MatchArguments, which RepeatTest1
                    // then fills from this record's children using the same FakePolicy3.
                    ret.Hseparator3 = Hseparator3.MatchArguments(OperationState);
                    ret.Hseparator3.RepeatTest1(Hseparator3, MailSourceType);
                }
                return ret;
            }


            internal override int GetIntProperty()
            {
                // With children, their TypeAttr total is added to this record's own size;
                // HistCount does the same with HashBitLength.
                if (Hseparator3 == null) return base.GetIntProperty();
                return checked(base.GetIntProperty() + (int)Hseparator3.TypeAttr);
            }

            internal override int HistCount()
            {
                if (Hseparator3 == null) return base.HistCount();
                return checked(base.HistCount() + (int)Hseparator3.HashBitLength);
            }

            internal T ImportField<T>() where T : SourceValue
            {
                // Each lookup has a set result when there are no children: null here, -1 from
                // HasPrimDecls and a new empty list from DefineEvent.
                if (Hseparator3 == null) return null;
                T ret;
                if (Hseparator3.Interrupt<T>(out ret))
                    return ret;

                return null;
            }

            internal int HasPrimDecls<T>() where T : SourceValue
            {
                if (Hseparator3 == null) return -1;
                return Hseparator3.GetArguments<T>();
            }

            internal List<T> DefineEvent<T>() where T : SourceValue
            {
                if (Hseparator3 == null) return new List<T>();
                return Hseparator3.GetPredicate<T>();
            }


            internal static FlexCel.Core.TUIColor FutureDate(int IncludeOutput)
            {
                // Bits 0–7, 8–15 and 16–23 become the three colour components in that order, and
                // bits above 23 are ignored; 0x00FF00 gives (0, 255, 0).
                return FlexCel.Core.TUIColor.FromArgb(IncludeOutput & 0xFF, (IncludeOutput >> 8) & 0xFF, (IncludeOutput >> 16) & 0xFF);
            }

            internal static void AsOctal(int HistorySize, int RenewalDate, TCustomTableStyleData AppContainer, TCustomTableStyleData NameFullPath, byte[] InlineResults, ref byte[] MoreBlarg)
            {
                // A null AppContainer means there is nothing to apply; RenewalDate must be
                // positive for the loop to advance.
                if (AppContainer == null) return;

                
                // Positions start 2 bytes past HistorySize and step by RenewalDate while they stay
                // inside InlineResults; HistorySize 10, step 8 and 40 bytes visit 12, 20, 28 and
                // 36.
                for (int cur = checked(HistorySize + 2); cur < InlineResults.Length; cur = checked(cur + RenewalDate))
                {
                    ChildPrivate.RawEquals(cur, AppContainer, NameFullPath, InlineResults, MoreBlarg);
                }
            }

            
    }
}
