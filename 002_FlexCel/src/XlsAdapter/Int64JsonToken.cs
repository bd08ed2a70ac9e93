/*
 * A cell whose value is a formatted string held in a StopBuilder. Download writes only the index
 * JobStore for it. LoadAssembly encodes the string into a shared byte buffer and calls AddData to
 * flush each full chunk and start the next. With a null printer it only advances positions,
 * measuring the size without writing. DoUpdateQuery raises a counter and RouteUrl lowers it;
 * PurgeStorage reads it. CompareTo, Equals and GetHashCode all work on the StopBuilder content.
 */
using System;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal sealed class Int64JsonToken : DebuggerObject, IComparable
	{
        private StopBuilder _value;
        /// <summary>
        /// Absolute output position of the string, set by LoadAssembly when a printer is given.
        /// </summary>
        internal long ExtraData;
        /// <summary>
        /// Offset of the string from biffPos, the start of the current chunk, truncated to 16 bits.
        /// </summary>
        internal ushort EmailPrompt;
        /// <summary>
        /// Index that Download and FindMin write as the cell value.
        /// </summary>
        internal uint JobStore;

		internal override int OnceProp
		{
			get
			{
				return 0xfd;
			}
		}

		internal Int64JsonToken(ref Scanline value, ref int nX): base()
		{
            _value = new StopBuilder(JsonToken.TheContentType, ref value, ref nX);
		}


        internal Int64JsonToken(string value, TRTFRun[] formatting, bool autoChangeEncoding)
            : base()
        {
            _value = new StopBuilder(JsonToken.TheContentType, value, formatting, autoChangeEncoding);
        }

        /// <summary>
        /// Changed only by WriteJsonDates and MoveToFront.
        /// </summary>
        private int _level;
        public StopBuilder CountyName
        {
            get { return _value; }
        }

        internal void WriteJsonDates()
        {
            _level++;
        }

        internal void MoveToFront()
        {
            _level--;
        }

        internal int PurgeStorage
        {
            get { return _level; }
        }

        /// <summary>
        /// Closes the chunk in buff. With a printer it stores the payload length nX - 4 in bytes 2
        /// and 3 and gives ShowWidget the id and length read back from the little-endian header. It
        /// then writes the payload and puts id 60 in the next chunk's header. Byte 4 is cleared
        /// because the next option byte goes there and is set bitwise. In all cases nX returns to
        /// 4, just past the header.
        /// </summary>
        private static void AddData(ExistsCommand printer, byte[] buff, ref int nX, ref long biffPos, ref long bytesSavedDebug)
        {
            if (printer != null)
            {
                StringPair.AddLineItem(buff, 2, nX - 4); //reclen
                printer.ShowWidget((ushort)(buff[0] + (buff[1] << 8)), (ushort)(buff[2] + (buff[3] << 8)));
                printer.ProcessBuffers(buff, 4, nX - 4);
                biffPos = printer.CodeColumn;
                StringPair.AddLineItem(buff, 0, 60);
                buff[4] = 0;
                buff[5] = 0;
            }

            bytesSavedDebug += nX;
            nX = 4;
        }

        /// <summary>
        /// Appends a byte array after the text, flushing between chunks; each chunk takes a
        /// multiple of 4 bytes so no 4-byte entry is split, e.g. 9 free bytes take 8.
        /// </summary>
        private static void WriteChars(byte[] unicodeChars, ExistsCommand printer, ref int nX, byte[] buff, ref long biffPos, ref long bytesSavedDebug)
        {
            int i = 0;
            while (i < unicodeChars.Length)
            {
                int maxlen = ((buff.Length - nX) / 4) * 4;
                int len = Math.Min(unicodeChars.Length - i, maxlen);
                Array.Copy(unicodeChars, i, buff, nX, len);
                nX += len;
                i += len;

                if (i < unicodeChars.Length)
                {
                    AddData(printer, buff, ref nX, ref biffPos, ref bytesSavedDebug);
                }
            }
        }

        internal void LoadAssembly(ExistsCommand printer, byte[] buff, ref int nX, ref long biffPos, ref long bytesSavedDebug)
        {
            // Fewer than 32 free bytes starts a new chunk so the header fields below stay in one
            // chunk.
            if (buff.Length - nX < 32)
            {
                AddData(printer, buff, ref nX, ref biffPos, ref bytesSavedDebug);
            }

            if (printer != null)
            {
                ExtraData = printer.CodeColumn + nX;
                EmailPrompt = (ushort)(ExtraData - biffPos);
            }


            int Remaining = _value.Inline.Length;

            if (Remaining < 0 || Remaining > 0x7fff) //Shouldn't happen.
                XlsMessages.ThrowException(XlsErr.ErrStringTooLong, _value.Inline, 0x7fff);

            if (printer != null)
            {
                // Character count, 2 bytes.
                StringPair.AddLineItem(buff, nX, Remaining); //cch
            }
            nX += 2;


            int optionPos = nX;
            // The option byte starts from the stored flags; bit 0 is then set for each chunk
            // below.
            buff[optionPos] = _value.BuildinPeoples;

            nX++;

            if (_value.RememberMeText)
            {
                if (printer != null)
                {
                    // Each run is 4 bytes, so the byte length divided by 4 gives the run count.
                    StringPair.AddLineItem(buff, nX, _value.KillCursors.Length >> 2); //rgrun
                }
                nX += 2;
            }

            if (_value.EntireSurface)
            {
                if (printer != null)
                {
                    StringPair.CreateCommand(buff, nX, _value.FalseValue.Length); //ExtRst
                }
                nX += 4;
            } 


            int i = 0;
            while (i < Remaining)
            {
                // len counts characters that fit at one byte each and len2 at two bytes each: with
                // 10 bytes free and 30 characters left, len is 10 and len2 is 5.
                int maxlen = buff.Length - nX;
                int len = Math.Min(Remaining - i, maxlen);
                int len2 = Math.Min(Remaining - i, maxlen / 2);

                // Unless CopyId is 1, the one-byte run stops at the first character above 0xFF;
                // with CopyId 1 len is never cut, so all text goes out at one byte per character.
                if (_value.CopyId != 1)
                {
                    for (int ch = 0; ch < len; ch++)
                    {
                        if (_value.Inline[i + ch] > 0xFF)
                        {
                            len = ch;
                            break;
                        }
                    }
                }

                // The one-byte form wins while it fits at least as many characters: with 10 bytes
                // free and a wide third character, len 2 is below len2 5, so the chunk uses two
                // bytes.
                if (len >= len2)
                {
                    buff[optionPos] &= (Byte)0xFE;

                    if (printer != null)
                    {
                        for (int ch = 0; ch < len; ch++)
                        {
                            buff[nX] = (Byte)_value.Inline[i + ch];
                            nX++;
                        }
                    }
                    else
                    {
                        nX += len;
                    }

                    i += len;
                    if (i < Remaining)
                    {
                        AddData(printer, buff, ref nX, ref biffPos, ref bytesSavedDebug);
                        // A continued chunk begins with its own option byte, at the position
                        // AddData cleared.
                        optionPos = nX;
                        nX++;
                    }
                }
                else
                {
                    buff[optionPos] |= (Byte)0x01;

                    if (printer != null)
                    {
                        for (int ch = 0; ch < len2; ch++)
                        {
                            StringPair.AddLineItem(buff, nX, _value.Inline[i + ch]);
                            nX += 2;
                        }
                    }
                    else
                    {
                        nX += len2 * 2;
                    }

                    i += len2;
                    if (i < Remaining)
                    {
                        AddData(printer, buff, ref nX, ref biffPos, ref bytesSavedDebug);
                        optionPos = nX;
                        nX++;
                    }
                }

            }

            if (_value.RememberMeText)
            {
                WriteChars(_value.KillCursors, printer, ref nX, buff, ref biffPos, ref bytesSavedDebug);
            }

            if (_value.EntireSurface)
            {
                WriteChars(_value.FalseValue, printer, ref nX, buff, ref biffPos, ref bytesSavedDebug);
            }
        }

        /// <summary>
        /// Orders by option flags, then text compared ordinally, then run data, then extra data;
        /// this sorts before any object that isn't an Int64JsonToken, including null.
        /// </summary>
        public int CompareTo(object obj)
        {
            Int64JsonToken su = obj as Int64JsonToken;
            if (su == null) return -1;

            int result;
            result = _value.BuildinPeoples.CompareTo(su._value.BuildinPeoples);
            if (result != 0) return result;

            result = string.Compare(_value.Inline, su._value.Inline, StringComparison.Ordinal);
            if (result != 0) return result;

            result = StringPair.EscapeTest(_value.KillCursors, su._value.KillCursors);
            if (result != 0) return result;

            result = StringPair.EscapeTest(_value.FalseValue, su._value.FalseValue);
            if (result != 0) return result;


            return 0;
        }



        public override bool Equals(object obj)
        {
            Int64JsonToken other = obj as Int64JsonToken;
            if (other == null) return false;
            return _value.Equals(other._value);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        internal override void Download(ExistsCommand logger, FubuRuntime hotpatchable, int HighL)
        {
            logger.BuildCreator(JobStore);
        }

        internal override byte Equality4()
        {
            return 4;
        }

        internal override void ActiveFormTest(OAuthWorkflow grb, int sheetIndex, AddressType cf)
        {
            GetFileNameFor(grb, sheetIndex, _value.Inline, cf);
        }

        /// <summary>
        /// Null becomes empty and text is cut to 255 characters before ReadMinKey.
        /// </summary>
        internal static void GetFileNameFor(OAuthWorkflow workbook, int sheetIndex, String newval, AddressType cf)
        {
            if (newval == null) newval = String.Empty;
            if (newval.Length > 255) newval = newval.Substring(0, 255);
            workbook.ReadMinKey(newval);
        }

        internal override void FindMin(StatController xf, int AM, ObjectName cfe, TimeExtensions culturePickerText)
        {
            // Writes cell type "s" with JobStore as the value.
            xf.AsyncGet("t", "s");
            xf.CreateGeometry("v", JobStore);
        }

        /// <summary>
        /// Adds the 4 bytes of the index Download writes.
        /// </summary>
        internal override int EmitContainer()
        {
            return 4 + base.EmitContainer();
        }

        protected override MvxSetupState DoUpdateQuery(FooLayout bookUrl)
        {
            WriteJsonDates();
            return this;
        }

        internal override void RouteUrl()
        {
            MoveToFront();
            base.RouteUrl();
        }

        /// <summary>
        /// Gives a TRichString when formatting runs exist, using the font list reached through wb,
        /// otherwise the plain string.
        /// </summary>
        internal override object PutCodePage(NLogApiMerger wb, ref LateBoundCtor extName)
        {
            if (_value.KillCursors != null && _value.KillCursors.Length > 0)
            {
                return new TRichString(_value.Inline, _value.KillCursors, (IFlexCelFontList)wb.EventSourcing.WrappedTarget);
            }

            return _value.Inline;
        }
  
        /// <summary>
        /// Reports a string cell and returns 1 for non-empty text, 0 for null or empty.
        /// </summary>
        internal override double InstanceMethod(out TCellType returnType, out TFlxFormulaErrorValue errorValue)
        {
            returnType = TCellType.String;
            errorValue = TFlxFormulaErrorValue.ErrCircularReference;
            return !String.IsNullOrEmpty(_value.Inline) ? 1 : 0;
        }
    }
}
