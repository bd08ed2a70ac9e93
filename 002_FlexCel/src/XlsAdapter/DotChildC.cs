/*
 * Holds twelve TPrimaryThemeColor values and one list of kept XML elements, and can copy them all
 * in one step. The ref properties under hashed names return references to these same fields, so
 * reading or assigning through either name reaches one storage slot. TXlsxChartSpace.Command5
 * copies its QueryRemain instance through RemoveHistory.
 */
using FlexCel.Core;
using Thread2 = FlexCel.XlsAdapter.TXlsxChartSpace;

namespace FlexCel.XlsAdapter
{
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

        /// <summary>
        /// MemberwiseClone copies this field as it stands, so a list object held here is shared by
        /// an instance and its copy rather than duplicated.
        /// </summary>
        public TKeptXmlElementList _definedFieldsState;

        internal DotChildC RemoveHistory()
        {
            // MemberwiseClone makes a shallow copy: each field's value is copied directly, and no
            // per-field copy method is called, unlike OneRowTable.Dominates.
            return (DotChildC) MemberwiseClone();
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal ref TPrimaryThemeColor y169b9989c9234946ba1c375646cacb05 => ref Beta1;
        /// <summary>
        /// Because these are ref returns they allow assignment as well as reading; assigning
        /// through od555d30d172c45d7abb2ae4973bb63e3, for example, sets Beta2.
        /// </summary>
        internal ref TPrimaryThemeColor od555d30d172c45d7abb2ae4973bb63e3 => ref Beta2;
        internal ref TPrimaryThemeColor beee28393bed94f8d82b0f8b75c86b839 => ref EditWiz;
        internal ref TPrimaryThemeColor ta5a7d0e586bf45cfb83c06b118df7b40 => ref BandParking;
        internal ref TPrimaryThemeColor p6c1248a0e7a649cfb83a37b3b878f278 => ref BucketLabels;
        internal ref TPrimaryThemeColor s383bfe28cee245d7a607452c9010ce76 => ref ClutchLockouts;
        internal ref TPrimaryThemeColor e42f59078a0074ce5b6cb9f12834323d9 => ref DirGo;
        internal ref TPrimaryThemeColor pd682bad63e084b08b3b89acbac583504 => ref EasyPbLocal;
        internal ref TPrimaryThemeColor b72a0d7508c9f4cc9a81b7fe0dc6305d6 => ref ListenLock;
        internal ref TPrimaryThemeColor c30ad7fcee7b94828a9a6dc64bc6dd223 => ref MaxZoomTime;
        internal ref TPrimaryThemeColor k6e1b0a73b173466c8573d57fbd02f92a => ref Hie0;
        internal ref TPrimaryThemeColor k12da8892ba7e4bb495a29fb8a93bf1b5 => ref Hie1;
        internal ref TKeptXmlElementList qf58beb130f0645d6a49d1e8e384e1764 => ref _definedFieldsState;
        #endregion
    }
}
