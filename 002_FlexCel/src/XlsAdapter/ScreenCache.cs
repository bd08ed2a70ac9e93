/*
 * UpdateBuilder, a SomeRegistry, takes the static slot CalendarCache.Libexec when it is built or
 * copied and releases it in GetLastLine1, so only one object can hold the slot at a time. A second
 * claim throws ErrBStoreDuplicated. The items in NLength are treated as SaveCommand objects,
 * reached by a 1-based index. LinearStraight pairs a byte buffer with an image type and can
 * produce a copy that owns its own buffer.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#nullable disable
namespace FlexCel.XlsAdapter
{
    internal class UpdateBuilder:SomeRegistry
    {
        #region Construction
        /// <summary>
        /// Creates a new instance of <see cref="UpdateBuilder"/> class. 
        /// </summary>
        internal UpdateBuilder(UriElement parent, BoundedCache source, HintAttribute compileCtx, SomeRegistry ctx)
            :base(parent, source, compileCtx, ctx)
        {
            TryHandleChar();
        }
        #endregion

        /// <summary>
        /// A copy made by FindKey takes the slot as well, so copying while the source still holds
        /// it throws.
        /// </summary>
        private void TryHandleChar()
        {
            if (CalendarCache.Libexec == null)
            {
                CalendarCache.Libexec = this;
                return;
            }
            XlsMessages.ThrowException(XlsErr.ErrBStoreDuplicated);
        }


        #region Methods
        protected override Quoted FindKey(int NewLine, int adj, HintAttribute coord, BoundedCache converter, FakePolicy3 prevLen)
        {
            UpdateBuilder res = (UpdateBuilder)base.FindKey(NewLine, adj, coord, converter, prevLen);
            res.TryHandleChar();
            return res;
        }


        /// <summary>
        /// Releasing the slot after base teardown lets a later UpdateBuilder take it.
        /// </summary>
        internal override void GetLastLine1()
        {
            base.GetLastLine1();
            CalendarCache.Libexec = null;
        }

        /// <param name="TxoIndex">A 1 based index.</param>
        internal void TestTextIndex(int TxoIndex)
        {
            // The valid range is 1 to NLength.BuiltinType. With 3 items, 3 maps to NLength[2],
            // while 0 or 4 throws ErrExcelInvalid.
            if (TxoIndex < 1 || TxoIndex > NLength.BuiltinType) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            ((SaveCommand)NLength[TxoIndex - 1]).GetContentPath();
        }

        /// <param name="MsoIndex">A 1 based index.</param>
        internal void MessageTest(int MsoIndex)
        {
            if (MsoIndex < 1 || MsoIndex > NLength.BuiltinType) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            ((SaveCommand)NLength[MsoIndex - 1]).AddRange();
        }

        /// <summary>
        /// Numbers the items 1 to BuiltinType in list order, matching the 1-based indexes accepted
        /// by the two methods above.
        /// </summary>
        internal void DisposeAll()
        {
            for (int i = 0; i < NLength.BuiltinType; ++i)
            {
                ((SaveCommand)NLength[i]).MinRadix = i + 1;
            }
        }
        #endregion


        internal override void WriteConstant(JReMatcher batch, CompletionData createdDate, LeafCobol0 ended)
        {
            base.WriteConstant(batch, createdDate, ended);
        }

        #region MergeFrameworkEditor
        /// <summary>
        /// Gives the current number of items in NLength.
        /// </summary>
        public int WriteConcern
        {
            get
            {
                return NLength.BuiltinType;
            }
        }
        #endregion

    }

    internal struct LinearStraight
    {

        internal byte[] MaxBufferPages;
        internal TXlsImgType AliasManager;

        /// <summary>
        /// Plain struct assignment would share the array, so this gives the copy its own buffer
        /// with the same bytes. A null buffer stays null.
        /// </summary>
        public LinearStraight HttpsRequest()
        {
            LinearStraight result = new LinearStraight();
            result.AliasManager = AliasManager;
            if (MaxBufferPages != null)
            {
                result.MaxBufferPages = new byte[MaxBufferPages.Length];
                MaxBufferPages.CopyTo(result.MaxBufferPages, 0);
            }
            return result;
        }

    }

}
