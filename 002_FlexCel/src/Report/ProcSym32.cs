/*
 * Carries a string key, a TValueType and an int fixed at construction, and applies them to a
 * RootModule. KeyEquals first looks up a RAMJobStore from the module's StressTest using the key
 * and the module's current ObjectDef. It then runs the overridable ToLineRange step, which by
 * default resets ObjectDef and sets Misuse. If a store was found, the ObjectDef left after that
 * step is copied into it.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    [ToDoLU("Object", "TReportValue")]
    internal class ProcSym32: IDisposable
    {
        internal TValueType NeedsRelayout;
        internal int FAsyncEH;
        internal string LoadString;

        internal ProcSym32(string ExceptionRef, TValueType Symmetry, int FavoriteNumber)
        {
            LoadString = ExceptionRef;
            NeedsRelayout = Symmetry;
            FAsyncEH = FavoriteNumber;
        }

        /// <summary>
        /// Returns null when StressTest is null, so KeyEquals skips the copy-back. Otherwise the
        /// lookup uses ObjectDef as it was before StatusCode clears it.
        /// </summary>
        private RAMJobStore JobContinue(RootModule PromptText)
        {
            RAMJobStore JoinList = null;
            if (PromptText.StressTest != null)
            {
                JoinList = PromptText.StressTest.ElemMatch(LoadString, PromptText.ObjectDef);
                PromptText.StressTest.BindInt64();
            }
            return JoinList;
        }


        internal void StatusCode(RootModule WriterType)
        {
            WriterType.ObjectDef = null;
            WriterType.Misuse = NeedsRelayout;
        }

        protected virtual void ToLineRange(int ReadWriteProp, int LParToken, int WindowSettings, int ElementName, RootModule HasPath)
        {
            StatusCode(HasPath);
        }

        internal void KeyEquals(int PInvokeInfo, int IoTHubDeviceId, int Updateable, int MoreData, RootModule HandlerEnd)
        {
            RAMJobStore JoinList = JobContinue( HandlerEnd);
            // Must run after JobContinue. Any ObjectDef set by an override is what the found store
            // receives.
            ToLineRange(PInvokeInfo, IoTHubDeviceId, Updateable, MoreData, HandlerEnd);
            if (JoinList != null)
            {
                JoinList.D2sLookupY = HandlerEnd.ObjectDef;
                HandlerEnd.StressTest.ViewLocator();
            }
        }


        internal virtual TOneCellValue GetMatch(int DatetimeV2, int MobileUrl, int TimeAcquiring, int AccessCode, TextAnchorTree Important, int ProxyUri)
        {
            return null;
        }

        internal virtual TOneCellValue RegisterRef()
        {
            // Every argument is zero or null. The base GetMatch returns null.
            return GetMatch(default(int), default(int), default(int), default(int), null, default(int));
        }

        internal virtual UpdateResult GetValidators()
        {
            return null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The base class holds nothing to release.
        /// </summary>
        protected virtual void Dispose(bool MoveLayerUp)
        {
        }
    }
}
