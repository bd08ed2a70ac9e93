using System;

namespace FlexCel.XlsAdapter
{
    internal class InputTypeModel
    {
        internal int ConfirmNumber;
        internal TRecordList CommitterID;
        internal TRecordList ChildValidator;
        internal TKeptXmlElementList Flags;

        public InputTypeModel()
        {
            // A value of -1 or 0 means no numbered record is written at all.
            ConfirmNumber = -1;
            CommitterID = new TRecordList();
            ChildValidator = new TRecordList();
        }

        /// <summary>
        /// The kept extension elements of the autofilter (the same as Flags), under the name the xlsx
        /// reader adds them by.
        /// </summary>
        internal ref TKeptXmlElementList Children => ref Flags;

        /// <summary>The kept extension elements (the same as Flags), under the name the xlsx writer reads them by.</summary>
        internal TKeptXmlElementList p64f075aabb4b4622bd47555c25040458 => Flags;

        #region Members

        /// <summary>
        /// MemberwiseClone copies the scalar fields; the text layers and flags are replaced so the
        /// copy never shares them with the source.
        /// </summary>
        internal InputTypeModel ExplicitUnsafe(TCopyContext copyContext)
        {
            InputTypeModel a = (InputTypeModel)MemberwiseClone();
            a.CommitterID = new TRecordList();
            a.CommitterID.TestWithin(CommitterID, copyContext);
            a.ChildValidator = new TRecordList();
            a.ChildValidator.TestWithin(ChildValidator, copyContext);
            a.Flags = TKeptXmlElementList.GetRootScope(Flags);
            return a;
        }

        internal void CreateFolder(IXlsStreamWriter writer, TSaveData saveData)
        {
            // Only a positive number is written, and CreateOne applies the same test so size and
            // output agree.
            if (ConfirmNumber > 0)
            {
                TAutoFilterInfoRecord.TestIdMember(writer, ConfirmNumber);
            }
            CommitterID.SimpleType(writer, saveData, 0);
            ChildValidator.SimpleType(writer, saveData, 0);
        }

        /// <summary>
        /// Byte size of what CreateFolder writes, e.g. no number plus layers of 10 and 20 bytes
        /// gives 30.
        /// </summary>
        internal int CreateOne()
        {
            return checked((ConfirmNumber > 0 ? TWordRecordWriter.EqualBytes() : 0) + (int)CommitterID.e279926d871864f6eb4fb720e18169eed + (int)ChildValidator.e279926d871864f6eb4fb720e18169eed);
        }
        #endregion Members
    }
}
