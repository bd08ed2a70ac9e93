/*
 * Implements a multi-condition tag made of condition and value pairs. Pairs are tested in order,
 * and the first true condition supplies the result. InfoException splits the tag into a list and
 * requires an even count of at least two. Each pair becomes a TextAnchorTree holding the condition
 * text, the compiled condition and the compiled value. When no condition holds, TraceTest yields
 * #N/A.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class NewLineType : MarshalInfo
    {
        readonly TextAnchorTree[] HandlePadding;

        internal NewLineType(string Orientation, TOneCellValue UserStateId, TextAnchorTree[] ReplicaSetName)
           : base(Orientation, TValueType.IFS, -1)
        {
            HandlePadding = ReplicaSetName; 
        }

        internal static NewLineType InfoException(ExcelFile Center, FileActions Phones, int ValueIndexes, ConstantCast ValueInt, FlexCelReport SnapshotTime, TOneCellValue Browser, TRichString CurrentSchemas, TRichString Precedence)
        {
            System.Collections.Generic.List<TRichString> l = new System.Collections.Generic.List<TRichString>();
            Js1Exception.CreateComplete(CurrentSchemas, Precedence, l);

            // Fewer than one pair raises ErrMissingArgs; a condition left without a value raises
            // ErrArgsMustBeEven. For example, "a>1, x, b>2, y" gives four entries and two pairs.
            if (l.Count < 2)
            {
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, CurrentSchemas.ToString());
            }

            if (l.Count % 2 != 0)
            {
                FlxMessages.ThrowException(FlxErr.ErrArgsMustBeEven, CurrentSchemas.ToString());
            }

            TextAnchorTree[] ifs = new TextAnchorTree[l.Count / 2];
            for (int i = 0; i < ifs.Length; i++)
            {
                // Pair i takes entries 2i and 2i+1, so pair 1 uses l[2] as its condition and l[3]
                // as its value.
                ifs[i].InnerList = l[i * 2].ToString();
                ifs[i].TfPos2 = new GetFreshStats(l[i * 2].ToString(), Center, ValueInt, SnapshotTime, Phones);
                // The position is reset for every pair, so each value is parsed from the same
                // starting point.
                int structEnd = ValueIndexes;
                ifs[i].SiteUrl = Js1Exception.Schedule(Js1Exception.BalanceLeftDel(Center, l[i * 2 + 1], ref structEnd), Center, Phones, structEnd, ValueInt, SnapshotTime);
            }

            return new NewLineType(CurrentSchemas.ToString(), Browser, ifs);
        }

        protected override void Dispose(bool NotIgnored)
        {
            try
            {
                if (NotIgnored && HandlePadding != null)
                {
                    for (int i = 0; i < HandlePadding.Length; i++)
                    {
                        // Only the compiled values are released; the conditions are not released
                        // here.
                        if (HandlePadding[i].SiteUrl != null) HandlePadding[i].SiteUrl.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(NotIgnored);
            }
        }

        protected override void TraceTest(int DailyToken, int MojePrezime, int ResponseType, int FunctionToken, CaseStatement FlowDirection)
        {
            base.TraceTest(DailyToken, MojePrezime, ResponseType, FunctionToken, FlowDirection);

            TOneCellValue f = OnClicked(DailyToken, MojePrezime, ResponseType, FunctionToken, FlowDirection.ShowNextEvent, FlowDirection.CallbackSwitch);
            // No true condition gives #N/A instead of a value.
            if (f == null)
            {
                FlowDirection.ToolbarTop = TFlxFormulaErrorValue.ErrNA;
                return;
            }

            // Only the winning value is evaluated, and it writes into FlowDirection directly.
            f.LoadModules(DailyToken, MojePrezime, ResponseType, FunctionToken, FlowDirection);
        }

        internal override TOneCellValue OnClicked(int MetadataType, int SlidingTimeout, int Authors, int ItemLayouts, FlexCel.Core.GuyWithService IsEndElement, int Calendarname)
        {
            // Conditions are tested in order and testing stops at the first true one, so later
            // conditions are not evaluated.
            for (int i = 0; i < HandlePadding.Length; i++)
            {
                if (HandlePadding[i].TfPos2.RunGateCount(MetadataType, SlidingTimeout, Authors, ItemLayouts, IsEndElement, Calendarname))
                {
                    // Reports the winning condition text to IsEndElement when one is present.
                    if (IsEndElement != null) IsEndElement.DispatchCommit(HandlePadding[i].InnerList, true);
                    return HandlePadding[i].SiteUrl;
                }
            }

            return null;
        }
    }
}
