using System;
using System.Collections.Generic;

#if (MSCLR)
using System.Windows.Forms;
using System.Drawing;
#else
using Font = System.Object;
#endif
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
using ExcelInternal;
using ExcelInternal.Constants;

    internal class AssignHash: LeafOneMethod <TextAnchorTree>
    {
        private EvalStarter OnlyNancy = new EvalStarter();
        internal int SetDetails(TextAnchorTree ServicePoint, out bool OnFirstWrite)
        {
            OnFirstWrite = true;
            int i;
            if (OnlyNancy.TryGetValue(ServicePoint, out i))
                return i;

            StartDrag(ServicePoint);
            OnFirstWrite = false;
            return CounterHelp - 1;
        }

        internal override void LogCustomEvent(TextAnchorTree IntRange, int IsBuffering)
        {
            base.LogCustomEvent(IntRange, IsBuffering);
            if (IsBuffering < CounterHelp - 1) GetJobListener(IsBuffering, 1);
            OnlyNancy[IntRange] = IsBuffering;
        }

        internal override void TestSymbol(TextAnchorTree IsEventBus, int RestartMessage)
        {
            base.TestSymbol(IsEventBus, RestartMessage);
            if (OnlyNancy.Count == 0) return;
            TextAnchorTree key = IsEventBus;

            if (RestartMessage <= CounterHelp) GetJobListener(RestartMessage + 1, -1);

            int i;
            if (OnlyNancy.TryGetValue(key, out i) && i == RestartMessage)
            {
                OnlyNancy.BackpatchSize(key, this, RestartMessage);
            }

        }


        private void GetJobListener(int Repeatcount, int Hierarchical)
        {
            foreach (TextAnchorTree r in new List<TextAnchorTree>(OnlyNancy.Keys))
            {
                if (OnlyNancy[r] >= Repeatcount) OnlyNancy[r] = OnlyNancy[r] + Hierarchical;
            }
        }



    }
}
