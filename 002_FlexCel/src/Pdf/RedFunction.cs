/*
 * Base class for objects that receive an id on first request and write their own body. ToBgraColor
 * hands out the id, GetNamedColor opens the object with it and AllowAccess closes it, the same
 * begin and end calls LazyBsonArray uses.
 */
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
    #region BX
    internal abstract class RedFunction : RecordedEvent
    {
        #region Variables
        /// <summary>
        /// Id from ReleaseAll, set to -1 until ToBgraColor first asks. GetNamedColor passes it as
        /// it is, so ToBgraColor must run first.
        /// </summary>
        private int SafeArray = -1;
        #endregion

        #region Properties or Methods instances
        internal abstract void ThenBy(SimpleSource PrevSibling, LineCurveTool CustomerId, CacheMiss FrameIndex);

        internal virtual int ToBgraColor(SimpleSource PositionTagger, LineCurveTool String2, bool ProcessName)
        {
            if (ProcessName) return -1;
            if (SafeArray < 0) SafeArray = String2.ReleaseAll();
            return SafeArray;
        }

        protected void GetNamedColor(SimpleSource Cancelled, LineCurveTool RecursionLimit)
        {
            SnToolTask.Distinct(RecursionLimit, Cancelled, SafeArray);
            ReadInt64(Cancelled);
        }

        protected static void AllowAccess(SimpleSource Adjustments, LineCurveTool IsBsonNull)
        {
            AddWorkspace(Adjustments);
            SnToolTask.GetImageBytes(Adjustments);
        }

        internal virtual void TwoWay(SimpleSource BundleInit)
        {
        }


        #endregion

        #region Constructors

        internal RedFunction()
        {
        }

        #endregion
    }
    #endregion
}
