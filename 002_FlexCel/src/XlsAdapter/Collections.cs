/*
 * Keeps one sector of a stream cached in a byte buffer sized by the header's Consecutive value,
 * and tracks whether the buffer has changed since it was loaded. PeekByte switches the cached
 * sector, first writing back pending changes through Test2Async. RegisterAsync copies bytes out of
 * the buffer, and TestOneInt writes bytes into it and marks it dirty. Those writes belong to
 * whichever sector was loaded last. InputState holds a name, three integers and three related
 * objects, and SubSubSubDest is a list of them.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class HomeInputModel
    {
        private readonly byte[] SectorBuffer;
        private bool IsDirty;
        [Borrower]
        private readonly TOle2Header Header;
        [Borrower]
        private readonly System.IO.Stream DataStream;

        /// <summary>
        /// -1 marks that no sector is cached.
        /// </summary>
        private long LoadedSector = -1;

        internal long CurrentSector
        {
            get
            {
                return LoadedSector;
            }
        }

        internal HomeInputModel(TOle2Header header, System.IO.Stream dataStream)
        {
            Header = header;
            DataStream = dataStream;

            SectorBuffer = new byte[Header.Consecutive];
            IsDirty = false;
            LoadedSector = -1;
        }

        internal void PeekByte(long sector)
        {
            // Pending changes are flushed first, even when the same sector is requested again.
            if (IsDirty)
            {
                Test2Async();
            }

            if (sector == LoadedSector)
            {
                return;
            }

            DataStream.Seek(Header.OptionalComma(sector), System.IO.SeekOrigin.Begin);
            // This is cleared before the read so that, if the read throws, the buffer is not taken
            // as holding either the old or the requested sector.
            LoadedSector = -1;

            Sh.Read(DataStream, SectorBuffer, 0, SectorBuffer.Length, false);
            LoadedSector = sector;
        }

        internal void Test2Async()
        {
            if (IsDirty)
            {
                DataStream.Seek(Header.OptionalComma(LoadedSector), System.IO.SeekOrigin.Begin);

                Sh.Write(DataStream, SectorBuffer, 0, SectorBuffer.Length);
                IsDirty = false;
            }
        }

        internal void RegisterAsync(byte[] target, long targetOffset, ref long copied,
            long position, long count, long end)
        {
            // At most end - position bytes are copied. For example, position 500, end 512 and
            // count 100 give copied = 12.
            if (count > checked(end - position))
            {
                copied = checked(end - position);
            }
            else
            {
                copied = count;
            }

            // With a null target, only the clamped count is returned through copied.
            if (target != null)
                checked
                {
                    Array.Copy(SectorBuffer, (int)position, target, (int)targetOffset,
                        (int)copied);
                }
        }

        internal void TestOneInt(long position, byte[] data, int unusedIndex)
        {
            // Data that would run past the buffer end is dropped without error, and IsDirty is
            // left unchanged.
            if (checked(position + data.Length) > SectorBuffer.Length)
            {
                return;
            }

            Array.Copy(data, 0, SectorBuffer, checked((int)position), data.Length);
            IsDirty = true;
        }
    }

    internal class SubSubSubDest : List<InputState>
    {
    }

    internal class InputState
    {
        internal string ForceDescr;
        internal int GetProperty;
        internal int ViewEngineHost;
        internal int Child2;
        internal bool ErrorHandler;
        internal PixelateData IpDescr;
        internal LeafUnion FnDo14;
        internal ObjectIdTypes Ldvirtftn;

        internal InputState(string name, int firstValue, int secondValue,
            int thirdValue, PixelateData pixelateData, LeafUnion leafUnion, ObjectIdTypes wireup)
        {
            ForceDescr = name;
            GetProperty = firstValue;
            ViewEngineHost = secondValue;
            Child2 = thirdValue;
            ErrorHandler = false;
            IpDescr = pixelateData;
            FnDo14 = leafUnion;
            Ldvirtftn = wireup;
        }
    }
}
