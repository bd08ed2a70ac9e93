using FlexCel.Core;
using Thread2 = FlexCel.XlsAdapter.Client2;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Theme colour slots plus flags for which were set; all are value fields, so a memberwise
    /// clone is a full copy.
    /// </summary>
    internal class DotChildC
    {
        public TPrimaryThemeColor Beta1;
        public TPrimaryThemeColor Beta2;
        public TPrimaryThemeColor EditWiz;
        public TPrimaryThemeColor BandParking;
        public TPrimaryThemeColor BucketLabels;
        public TPrimaryThemeColor ClutchLockouts;
        public TPrimaryThemeColor DirGo;
        public TPrimaryThemeColor EasyPbLocal;
        public TPrimaryThemeColor ListenLock;
        public TPrimaryThemeColor MaxZoomTime;
        public TPrimaryThemeColor Hie0;
        public TPrimaryThemeColor Hie1;

        public BitVector16 _definedFieldsState;

        internal DotChildC RemoveHistory()
        {
            return (DotChildC) MemberwiseClone();
        }
    }
}
