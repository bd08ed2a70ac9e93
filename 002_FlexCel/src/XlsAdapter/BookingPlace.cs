/*
 * Keeps an ordered list of MessageChunk records and a cursor into it, and works out from them
 * where each chunk starts in the output. SetItemsSource appends chunks, and each one stores its
 * own size and a running total. ReadCString moves the cursor. ForMode, RequestCount,
 * WriteCallCount and HasFixedSize read at the cursor. ParseUri shifts the base offset that ForMode
 * adds to every result.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// This structure is used to hold where each stream in an Ole file begins.
    /// </summary>
    internal class BookingPlace
    {
        protected List<MessageChunk> Prepare0;

        /// <summary>
        /// Cursor into Prepare0; it starts at 0 and only moves forward, through ReadCString.
        /// </summary>
        int H0123Terms;

        private long FNoDbgInfo;

        private readonly byte[] NsSymbol;
        private readonly byte[] ProfilePhoto;

        internal BookingPlace(long StringValue, byte[] OpenFileImpl)
        {
            Prepare0 = new List<MessageChunk>();
            FNoDbgInfo = StringValue;
            H0123Terms = 0;

            NsSymbol = OpenFileImpl;
            // Keeps the caller's array for the first chunk and also makes a copy for later chunks;
            // in the copy, byte 12 is set to 6 when the array is longer than 12 bytes.
            ProfilePhoto = new byte[NsSymbol.Length];
            System.Array.Copy(NsSymbol, 0, ProfilePhoto, 0, ProfilePhoto.Length);

            if (ProfilePhoto.Length > 12) ProfilePhoto[12] = 6;			
        }

        internal void SetSparse(MessageChunk CanInvoke)
        {
            Prepare0.Add(CanInvoke);
        }

        internal void DuplicateToken(int LinesRenderer, MessageChunk PresetValues)
        {
            Prepare0.Insert(LinesRenderer, PresetValues);
        }

        protected void RequestEvents(MessageChunk IsOneInteger, int TimeExecution)
        {
            Prepare0[TimeExecution] = IsOneInteger;
        }

        internal MessageChunk this[int LineEnding]
        {
            get
            {
                return Prepare0[LineEnding];
            }
            set
            {
                RequestEvents(value, LineEnding);
            }
        }

        internal int CurrentExtents
        {
            get
            {
                return Prepare0.Count;
            }
        }

        internal void SetItemsSource(int SelectLambda, int CursorId)
        {
            var m = new MessageChunk();
            m.VnodeState = SelectLambda;
            m.V11TypeUris = CursorId; 	

            // Every chunk after the first also carries the header bytes, so its size grows by
            // their length. Example: with an 8-byte header, a first call with 100 gives 100 and a
            // second call with 50 gives 58.
            if (CurrentExtents > 0) m.V11TypeUris += NsSymbol.Length;

            m.Transformers = m.V11TypeUris; 
            // Transformers is a running sum. Continuing the example, the second chunk's total is
            // 58 + 100 = 158.
            if (CurrentExtents > 0) m.Transformers += this[CurrentExtents - 1].Transformers;
            SetSparse(m);
        }

        internal long ForMode()
        {
            if (H0123Terms >= CurrentExtents || H0123Terms < 0) MongoUrl.BuildResult(XlsErr.ErrInternal);
            // Adds the running total at the cursor, the base offset and 4 bytes for each chunk
            // already passed. With base 10 and cursor 1 in the example, this gives 158 + 10 + 4 =
            // 172.
            return this[H0123Terms].Transformers + FNoDbgInfo + 4 * H0123Terms;	
        }

        internal void ParseUri(int SaveAll)
        {
            FNoDbgInfo += SaveAll;
        }

        internal int RequestCount
        {
            get
            {
                if (H0123Terms >= CurrentExtents || H0123Terms < 0) MongoUrl.BuildResult(XlsErr.ErrInternal);
                return this[H0123Terms].VnodeState;
            }
        }

        internal int WriteCallCount
        {
            get
            {
                // Looks one chunk ahead of the cursor, so the list needs at least cursor + 2
                // chunks.
                if (H0123Terms + 1 >= CurrentExtents || H0123Terms + 1 < 0) MongoUrl.BuildResult(XlsErr.ErrInternal);
                return this[H0123Terms + 1].V11TypeUris;
            }
        }

        internal void ReadCString()
        {
            H0123Terms++;
        }

        internal int Given1()
        {
            return NsSymbol.Length;
        }

        internal byte[] HasFixedSize
        {
            get
            {
                // The first chunk uses the header as it was passed in; every later chunk uses the
                // patched copy.
                return H0123Terms == 0 ? NsSymbol : ProfilePhoto;
            }
        }


    }
}
