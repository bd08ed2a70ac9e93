using System;
using System.IO;
using FlexCel.Core;
using C = FlexCel.Core.FlxErr;

namespace FlexCel.Pdf
{

    /// <summary>
    /// Provides access to a random access file with the same interface as a byte[] array.
    /// </summary>
    internal class MyRequestModel
    {
        #region Privates
        const int ByteRangeSize = 64 * 1024;

        private BlendConstant BufferStream;
        private bool _Preloaded;
        private long ThrowOnStart;
        private long Fetcher;
        private int Newval;
        private Stream StreamDeleted;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance from a preloaded buffer.
        /// </summary>
        /// <param name="HandlerStart"></param>
        public MyRequestModel(BlendConstant HandlerStart)
        {
            BufferStream = HandlerStart;
            Fetcher = HandlerStart.ProgressColour;
            _Preloaded = true;
            ThrowOnStart = 0;
        }

        /// <summary>
        /// Creates a new instance that reads from a stream.
        /// </summary>
        public MyRequestModel()
        {
            BufferStream = new BlendConstant(ByteRangeSize);
            _Preloaded = false;
            // A start of 1 with an empty window makes the first read at offset 0 reload, since 1 >
            // 0.
            this.ThrowOnStart = 1;
            Newval = 0;
        }

        public void AddToLog(Stream StrokeColor)
        {
            StreamDeleted = StrokeColor;
            Fetcher = StreamDeleted.Length;
            // Resetting the window start and size forces a reload on the first read from the new
            // stream.
            ThrowOnStart = 1;
            Newval = 0;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the length of the stream.
        /// </summary>
        public int MyList
        {
            get
            {
                // Cast assumes the stream is under 2 GB.
                return (int)Fetcher;
            }
        }


        public BlendConstant CodeEditor
        {
            get
            {
                // Only a preloaded instance holds the whole data, so a streamed one must not
                // expose its partial window.
                if (!_Preloaded)
                    FlexCel.Core.FlxMessages.ThrowException(C.ErrInternal);
                return BufferStream;
            }
        }
        #endregion

        #region Methods

        ///<Summary>
        ///Need to load the correct range that contains InesggBit
        ///</Summary>
        /// <param name="InesggBit">The offset of the byte you want to get.</param>
        /// <param name="IvR">The length of the array you are requesting. Files might have their arrays splitted in 2 windows.</param>
        private void AllDynamic(long InesggBit, int IvR)
        {
            // Reloads when the offset lies before the window or fewer than IvR bytes remain past
            // it. The test uses <=, so a request that ends exactly at the window end also reloads.
            if (ThrowOnStart > InesggBit || Newval - (InesggBit - ThrowOnStart) <= IvR)
            {
                //Load the window that contains the element InesggBit
                StreamDeleted.Seek(InesggBit, SeekOrigin.Begin);
                // Clamped to the bytes left in the stream, e.g. length 100000 and offset 80000
                // gives 20000, not 65536.
                Newval = (int)Math.Min(ByteRangeSize, Fetcher - InesggBit);
                BufferStream.ArrayFor(StreamDeleted, Newval);
                // Window offsets are relative to this start, so indexers subtract it from the
                // absolute offset.
                ThrowOnStart = InesggBit;
                // A request longer than what could be loaded cannot be served from one window.
                if (IvR > Newval) FlexCel.Core.FlxMessages.ThrowException(C.ErrInternal);
            }
        }

        /// <summary>
        /// Gets a byte given its offset.
        /// </summary>
        /// <param name="InesggBit">The position of the byte to get.</param>
        /// <returns></returns>
        public byte this[long InesggBit]
        {
            get
            {
                // Preloaded buffers start at offset 0, so no window load is needed.
                if (!_Preloaded) AllDynamic(InesggBit, 1);
                return BufferStream[InesggBit - ThrowOnStart];
            }
        }


        /// <summary>
        ///  Checks if the stream starts with a specified mask.
        /// </summary>
        /// <param name="IsinstCached">The header to find</param>
        /// <returns>True if stream starts with header.</returns>
        internal bool OnCreated(byte[] IsinstCached)
        {
            if (!_Preloaded) AllDynamic(0, IsinstCached.Length);
            return BufferStream.ProgressColour > IsinstCached.Length && BufferStream.BindModelsWith(IsinstCached);
        }

        internal string OpenStreamCore(long SmtpServer, int Changing)
        {
            if (!_Preloaded) AllDynamic(SmtpServer, Changing);
            return BufferStream.SetupWatchers((int)(SmtpServer - ThrowOnStart), Changing);
        }

        /// <summary>
        /// Writes a range of bytes from this object to a stream.
        /// </summary>
        /// <param name="MaskResult"></param>
        /// <param name="ScopeProvider">Offset to write from.</param>
        /// <param name="Inch">Length to write.</param>
        internal void ReplaceAll(Stream MaskResult, int ScopeProvider, int Inch)
        {
            AddDistinct(ScopeProvider, Inch, (s, l) => BufferStream.RemoveFile(MaskResult, s, l));
        }

        private void AddDistinct(int Goto, int Benchmarks, Action<int, int> RatingModel)
        {
            int Log = Benchmarks;
            int pos = Goto;


            while (Log > 0)
            {
                // In streamed mode each chunk is at most one window, so a 150000-byte copy runs as
                // 65536, 65536 and 18928.
                int Net20Attribute = _Preloaded ? Log : Math.Min(Log, ByteRangeSize);

                if (!_Preloaded) AllDynamic(pos, Net20Attribute);
                RatingModel((int)(pos - ThrowOnStart), Net20Attribute);
                Log -= Net20Attribute;
                pos += Net20Attribute;
            }
        }

        internal void OpenMaster(BlendConstant Ordinal, int Immediate)
        {
            AddDistinct(Immediate, (int)Ordinal.ProgressColour, (s, l) => Ordinal.DefaultProfile(BufferStream, s, l));
        }

        #endregion
    }
}
