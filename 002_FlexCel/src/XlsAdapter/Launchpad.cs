/*
 * A StringSeq that registers itself in TheResult.NoDataMarker when it is built and when
 * BindConvert makes a copy, and reports ErrBStoreDuplicated if that slot is already taken;
 * GetValueType clears the slot again. Entries of EndPoint are addressed by a 1-based index:
 * InitSocket and OutlineEvent check the index before calling into the entry, and ShowOutput stores
 * each entry's 1-based position.
 */
using System.Drawing.Design;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class Launchpad : StringSeq
    {
        internal Launchpad(MetaDataImport ShouldShow, BlobType TypeCount, DataFormat ReadState, StringSeq DateEntered)
            : base(ShouldShow, TypeCount, ReadState, DateEntered)
        {
            CreateIdMap();
        }
        private void CreateIdMap()
        {
            if (TheResult.NoDataMarker != null)
                PersonElement.SetWindowPos(XlsErr.ErrBStoreDuplicated);
            else
                TheResult.NoDataMarker = this;
        }

        protected override SourceClass BindConvert(int OptionValues, int IndentChar, DataFormat ParentElement, BlobType CoreOutput, Murmur2Unsafe CheckpointData)
        {
            // The copy registers itself, so the slot must be empty first, or the call reports a
            // duplicate.
            Launchpad IncompatibleExt = (Launchpad)base.BindConvert(OptionValues, IndentChar, ParentElement, CoreOutput, CheckpointData);

            IncompatibleExt.CreateIdMap();
            return IncompatibleExt;
        }

        internal override void GetValueType()
        {
            base.GetValueType();
            // The base method runs first and the slot is cleared afterwards, so a new instance can
            // register later.
            TheResult.NoDataMarker = null;
        }

        internal void InitSocket(int Values3)
        {
            // Valid indexes run from 1 to RequestToken; index 1 addresses EndPoint[0].
            if (Values3 < 1 || Values3 > EndPoint.RequestToken) PersonElement.SetWindowPos(XlsErr.ErrExcelInvalid);
            ((ParentType)EndPoint[Values3 - 1]).LineNumberTest();
        }

        internal void OutlineEvent(int IsHealthy)
        {
            if (IsHealthy < 1 || IsHealthy > EndPoint.RequestToken) PersonElement.SetWindowPos(XlsErr.ErrExcelInvalid);
            ((ParentType)EndPoint[IsHealthy - 1]).GetMethodInfo();
        }

        internal void ShowOutput()
        {
            // Positions are stored 1-based, so the first entry gets 1 and the last gets
            // RequestToken.
            for (int i = 0; i < EndPoint.RequestToken; i++)
            {
                ((ParentType)EndPoint[i]).ProcessingLag = i + 1;
            }
        }

        internal override void MapIdField(NetworkUser Ancestors, ResourceServer LongPrimitive, HomeController LocalName)
        {
            base.MapIdField(Ancestors, LongPrimitive, LocalName);
        }

        public int TestDatabase
        {
            get
            {
                return EndPoint.RequestToken;
            }
        }
    }
}
