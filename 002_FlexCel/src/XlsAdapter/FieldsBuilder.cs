/*
 * Holds a formula shared over a cell range: its token list, the range bounds, and a cached
 * evaluation result. It is built either by parsing raw record bytes (GetActionName) or from a
 * range and a token list. Its tokens are transformed through FieldExpr, and token errors are
 * raised as bad-formula errors with one-based positions. ShowDialog writes it back relative to a
 * top-left cell the caller gives. GetQueryOrForm evaluates the tokens once and caches the result,
 * errors included, as a two-dimensional array.
 */
using System;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// A field representing an ArrayFormula or a Shared Formula
    /// </summary>
    internal class FieldsBuilder: BigInteger
    {
        internal AllQualifier RemotePath;
        internal  ushort Linear;
        internal object[,] CallQueue;
        /// <summary>
        /// True once CallQueue holds a finished result; GetQueryOrForm then returns it without
        /// evaluating again.
        /// </summary>
        internal bool Additive;
        /// <summary>
        /// Set while the tokens are being evaluated, so a nested call for the same formula is
        /// treated as circular.
        /// </summary>
        internal bool CloudAnonSync;
        /// <summary>
        /// Range bounds, all inclusive: NominalType and NextInSEL are the first and last row,
        /// InputBus and Foreground the first and last column.
        /// </summary>
        int NominalType ;
        int NextInSEL;
        int InputBus;
        int Foreground;
        /// <summary>
        /// Four bytes copied from the record at offset 8. It stays null when the object is built
        /// from a range, and ShowDialog then writes four zero bytes.
        /// </summary>
        byte[] NewBody;
        internal ushort HttpGet;

        private FieldsBuilder(ModelObject3 ownerBook, int xf, byte[] data, OutputReport rangePosition)//Shared formula
        {
            this.Linear = (ushort)xf;
            // Record layout read here: values at offsets 0 and 2 for the rows, single bytes 4 and
            // 5 for the columns, a value at 6, four bytes at 8, and token data from offset 14 with
            // its length read at offset 12.
            NominalType = TraceLogWriter.OnPreRender(data, 0);
            NextInSEL = TraceLogWriter.OnPreRender(data, 2);
            InputBus = (int)data[4];
            Foreground = (int)data[5];
            HttpGet = (ushort)TraceLogWriter.OnPreRender(data, 6);
            NewBody = new byte[4];
            Array.Copy(data, 8, NewBody, 0, NewBody.Length);

            bool dummy1, dummy2;
            RemotePath = FieldExpr.TransformToCss(ownerBook, -1, -1, data,14, TraceLogWriter.OnPreRender(data, 12), false, rangePosition, out dummy1, out dummy2);
        }

        //================ Factory methods to load this class ====================

        internal static FieldsBuilder GetActionName(ModelObject3 ownerBook, int xf, byte[] data, OutputReport rangePosition) //Shared formula
        {
            return new FieldsBuilder(ownerBook, xf, data, rangePosition);

        }


        internal FieldsBuilder(int cell, TXlsCellRange rect, AllQualifier tokens, int biffVersion)
        {
            RemotePath = tokens;
            Linear = (ushort)cell;

            NominalType = rect.Top;
            NextInSEL = rect.Bottom;
            InputBus = rect.Left;
            Foreground = rect.Right;
            HttpGet = (ushort)biffVersion;
        }

        internal override int HttpServer
        {
            get { return Linear; }
        }

        /// <summary>
        /// EscapeFunction and ReadEnum both funnel into TestHttp. This one passes zero for
        /// expressionNum and headerRow, and ReadEnum passes zero for actBiffVersion and paramNum.
        /// </summary>
        internal void EscapeFunction(int formatCount, int currRow, int actBiffVersion, int paramNum, AdHocHandler destTransformation, TXlsCellRange thisWbRange)
        {
            TestHttp(formatCount, currRow, thisWbRange, 0, 0, actBiffVersion, paramNum, destTransformation);
        }


        internal void ReadEnum(int recognized, int currRow,  TXlsCellRange thisWbRange, int expressionNum, int headerRow, AdHocHandler contextSettings)
        {

            TestHttp(recognized, currRow, thisWbRange, expressionNum, headerRow, 0, 0, contextSettings);
        }



        private void TestHttp(int formatCount, int currRow,  TXlsCellRange thisWbRange, int expressionNum, int headerRow, int actBiffVersion, int paramNum, AdHocHandler contextSettings)
        {
            try
            {
                FieldExpr.IsIPv6Loopback(RemotePath, thisWbRange, formatCount, currRow, expressionNum, headerRow, actBiffVersion, paramNum, contextSettings, true, null);
            }
            catch (ETokenException TErr)
            {
                // Positions are reported one-based, so formatCount 0 and currRow 4 appear as 1 and
                // 5.
                ReduceProduct.DoClose(XlsErr.ErrBadFormula, formatCount + 1, currRow + 1, TErr.Token);
            }

        }



        internal void ClearCache(int formatCount, int currRow,  TXlsCellRange cellA1Range, int typeIndex, int currTypeIndex,  AdHocHandler otherAssays)
        {
            TestAddressOf(formatCount, currRow, cellA1Range,  typeIndex,  currTypeIndex, otherAssays);
        }

        private void TestAddressOf(int formatCount, int currRow,  TXlsCellRange cellA1Range, int typeIndex, int currTypeIndex,  AdHocHandler otherAssays)
        {
            try
            {
                FieldExpr.CreateManager(RemotePath, cellA1Range, formatCount, currRow, typeIndex, currTypeIndex, otherAssays, null);
            }
            catch (ETokenException TErr)
            {
                ReduceProduct.DoClose(XlsErr.ErrBadFormula, formatCount + 1, currRow + 1, TErr.Token);
            }

        }

        /// <summary>
        /// Inclusive row count: rows 2 to 5 give 5 - 2 + 1 = 4. QueueLimit counts columns the same
        /// way.
        /// </summary>
        internal int NativeType
        {
            get { return NextInSEL - NominalType + 1; }
        }

        internal int QueueLimit
        {
            get { return Foreground - InputBus + 1; }
        }

        /// <summary>
        /// The generic write path always raises an internal error. This record is written through
        /// ShowDialog, which needs the destination top-left cell.
        /// </summary>
        internal override void OnFrameLeave(SortByWrapper stream, RedirectReport est, int curBiffVersion)
        {
            FlxMessages.ThrowException(FlxErr.ErrInternal);
        }

        internal void ShowDialog(SortByWrapper stream, int reqFirstRow, int firstCol, RedirectReport est)
        {

            // The value named biffVersion here is the size from TestDayOfWeek, passed as the
            // second header value.
            int biffVersion = TestDayOfWeek();

            stream.FormatValue(Linear, (ushort)biffVersion);
            stream.GetXPos((ushort)reqFirstRow);
            stream.GetXPos((ushort)(reqFirstRow + NativeType - 1));
            // The first column goes in the low byte and the last column in the high byte: firstCol
            // 2 with QueueLimit 3 gives 2 + (4 << 8) = 1026.
            stream.GetXPos((ushort)(firstCol + ((firstCol + QueueLimit - 1) << 8)));
            stream.GetXPos(HttpGet);
            // Four zero bytes replace NewBody once a result is cached, or when no bytes were read.
            if (Additive || NewBody == null)
            {
                stream.RunUndo(new byte[4],4);
            }
            else
            {
                stream.RunUndo(NewBody, NewBody.Length);
            }

            FieldExpr.CreateCaret(est.Instantiator.OffsetLayer, stream, TPaneSelectionList.ReadShort, RemotePath, true);
        }

        protected override BigInteger GetStatusAsync(AdHocHandler e)
        {
            // MemberwiseClone is shallow, so the tokens get their own copy through FilesExist and
            // the cache is dropped so the copy evaluates again. The NewBody array stays shared
            // with the original.
            FieldsBuilder af = (FieldsBuilder)MemberwiseClone();
            af.RemotePath = RemotePath.FilesExist();
            af.Additive = false;
            af.CloudAnonSync = false;
            af.CallQueue = null;
            return af;
        }

        #region Handling calculations
        private void UrlForNew(TFlxFormulaErrorValue err)
        {
            CallQueue = new object[1,1];
            CallQueue[0,0] = err;
        }

        internal object[,] GetQueryOrForm(BindResult m, Friend uda, VersionInfo options)
        {
            if (Additive == true) return CallQueue;
            // Re-entering while the evaluation is still running means a circular reference; the
            // cache is set to a REF error, and that error is returned.
            if (CloudAnonSync == true) { UrlForNew(TFlxFormulaErrorValue.ErrRef); return CallQueue; } //Prevents circular dependancies
            CloudAnonSync = true;
            try
            {
                // A scalar result is wrapped into a 1x1 array, so callers always receive
                // object[,].
                object val = RemotePath.CombineQueries(m, uda, options);
                CallQueue = val as object[,];
                if (CallQueue == null)
                {
                    CallQueue = new object[1,1];
                    CallQueue[0,0] = val;
                }
            }
            catch (FlexCelException)
            {
                // Each caught exception becomes a cached error value: FlexCelException gives N/A,
                // format and arithmetic failures give VALUE, and out-of-range arguments give NUM.
                UrlForNew(TFlxFormulaErrorValue.ErrNA);
            }
            catch (FormatException)
            {
                UrlForNew(TFlxFormulaErrorValue.ErrValue);
            }
            catch (ArithmeticException)
            {
                UrlForNew(TFlxFormulaErrorValue.ErrValue);
            }
            catch (ArgumentOutOfRangeException)
            {
                UrlForNew(TFlxFormulaErrorValue.ErrNum);
            }

            // The result, error or not, is kept, and later calls return it directly while Additive
            // stays true.
            CloudAnonSync = false;
            Additive = true;
            return CallQueue;
        }
        #endregion

        internal override int TestDayOfWeek()
        {
            // Written size is 14 plus the token size from FieldExpr. AbortException sums this over
            // its items, and it sums TestBsonMinKey, which is 4 more.
            return 14 + FieldExpr.FromExpression(RemotePath, TPaneSelectionList.ReadShort);
        }

        internal override int TestBsonMinKey()
        {
            return TestDayOfWeek() + 4;
        }
    }
}
