/*
 * Keeps large byte sequences as 65536-byte chunks (FragmentEffect), addressed by chunk pos / 65536
 * and offset pos % 65536, with multi-byte work walked one in-chunk run at a time through
 * RemoveInstance. CInt32Id either holds a whole chunked array in memory or, after OnDragEnter
 * supplies a stream, reads that stream through a one-chunk window. In stream mode each access
 * first calls TryGetRecord to reload the window when the needed bytes are not in it, then indexes
 * relative to FirstString.
 */
using System;
using System.IO;
using System.Text;
using FlexCel.Core;
#pragma warning disable 1591
namespace FlexCel.Pdf
{
    /// <summary>
    /// Helper array structure.
    /// </summary>
    /// <remarks>Used as a helper in ByteArray structures.</remarks>
    internal struct FragmentEffect
    {
        //The value can change to test.
        public const	int TimerService = 65536;

        private readonly int EncodingLookup;

        private readonly byte[][] CompileLock;

        public FragmentEffect(int Whatever)
        {
            EncodingLookup = Whatever;
            int Level1Whatever = WriteLog(Whatever);
            CompileLock = new byte[Level1Whatever][];
            for (int i = 0; i < CompileLock.Length - 1; i++)
                CompileLock[i] = new byte[TimerService];

            // The last chunk takes the remainder, sized so an exact multiple fills it: 70000 gives
            // 4464 bytes here, 131072 a full 65536, and 0 one empty chunk since -1 % 65536 is -1.
            CompileLock[CompileLock.Length - 1] = new byte[(Whatever - 1) % TimerService + 1];
        }

        public FragmentEffect(byte[] GetOnly)
            : this(GetOnly.Length)
        {
            for (int i = 0; i < CompileLock.Length - 1; i++)
                Array.Copy(GetOnly, TimerService * i, CompileLock[i], 0, TimerService);

            Array.Copy(GetOnly, TimerService * (CompileLock.Length - 1), CompileLock[CompileLock.Length - 1], 0, CompileLock[CompileLock.Length - 1].Length);
        }

        /// <summary>
        /// Chunk count, the ceiling of GroupBy / 65536 for positive sizes, e.g. 65537 gives 2; 0
        /// still gives 1 since -1 / 65536 truncates to 0.
        /// </summary>
        private static int WriteLog(int GroupBy)
        {
            return (GroupBy - 1) / TimerService + 1;
        }

        /// <summary>
        /// Gets the length of the array.
        /// </summary>
        public long InnerStream
        {
            get { return EncodingLookup; }
        }

        public byte this[long ExpiresIn]
        {
            get
            {
                return CompileLock[ExpiresIn / TimerService][ExpiresIn % TimerService];
            }
        }

        internal void ReadCurrent(Stream AddingSnapshot, int NullableGuid)
        {
            // Fills only chunk 0 from offset 0; stream-backed CInt32Id uses that chunk as its read
            // window.
            AddingSnapshot.Read(CompileLock[0], 0, NullableGuid);
        }

        internal bool TestRemove(byte[] RequestedBy)
        {
            return Sentinel.GetExtent1(RequestedBy, CompileLock[0], 0);
        }

        public string MissingColon(int OutputFiles, int EventStreamId)
        {
            int Index = OutputFiles / TimerService;
            int Offset = OutputFiles % TimerService;

            // A run inside one chunk is decoded in place as big-endian UTF-16; one crossing a
            // boundary, e.g. offset 65534 with 4 bytes, is first gathered into Result.
            if (Offset + EventStreamId <= CompileLock[Index].Length)
            {
                //Optimization to avoid copying the buffer.
                return Encoding.BigEndianUnicode.GetString(CompileLock[Index], Offset, EventStreamId);
            }
            
            byte[] Result = new byte[EventStreamId];
            ToUInt(Result, OutputFiles, 0, EventStreamId);
            
            return Encoding.BigEndianUnicode.GetString(Result, 0, Result.Length);
        }


        /// <summary>
        /// Copies MsgTypeId bytes from absolute position CurrentTokens into RollbackCalled from
        /// index ActualPolicies on; the callback's third argument is the count already copied, so
        /// each run lands right after the previous one.
        /// </summary>
        private void ToUInt(byte[] RollbackCalled, int CurrentTokens, int ActualPolicies, int MsgTypeId)
        {
            RemoveInstance(CurrentTokens, MsgTypeId, (DefaultLayout, ArchiveEvery, CurrentView, CanonicalXri) => 
                Array.Copy(DefaultLayout, ArchiveEvery, RollbackCalled, ActualPolicies + CurrentView, CanonicalXri));
        }

        /// <summary>
        /// Copies DataTokens bytes from Services at its position QuoteName into this array at
        /// StartTarget; each destination run is filled by a nested walk over Services' chunks, so
        /// either side may cross chunk boundaries.
        /// </summary>
        internal void EnterCallback(FragmentEffect Services, int QuoteName, int DataTokens, int StartTarget)
        {
            this.RemoveInstance(StartTarget, DataTokens, (Consumer, Usings, CheckpointData, Pathname) =>
                Services.ToUInt(Consumer, QuoteName + CheckpointData, Usings, Pathname));
        }

        internal void CheckTargets(Stream ReflectionName, int Trigger, int ViewEngines)
        {
            this.RemoveInstance(Trigger, ViewEngines, (Consumer, Usings, CheckpointData, Pathname) =>
                ReflectionName.Read(Consumer, Usings, Pathname));
        }

        internal void PopScanbeam(Stream ItemConverter, int BookPrice, int RequestOptions)
        {
            this.RemoveInstance(BookPrice, RequestOptions, (ErrorImagePath, WrappedNode, Performers, RootUrl) =>
                ItemConverter.Write(ErrorImagePath, WrappedNode, RootUrl));
        }

        /// <summary>
        /// Splits the range of ExitKindToken bytes from ViewData into runs that stay inside one
        /// chunk and calls HasChanged(chunk, offset in chunk, bytes done so far, run length) for
        /// each: start 65530 with 10 bytes gives (chunk 0, 65530, 0, 6) then (chunk 1, 0, 6, 4),
        /// and a count of 0 makes no call.
        /// </summary>
        private void RemoveInstance(int ViewData, int ExitKindToken, Action<byte[], int, int, int> HasChanged)
        {
            int Number = ExitKindToken;
            int Index = ViewData / TimerService;
            int Offset = ViewData % TimerService;
            int DestPos = 0;

            while (Number > 0)
            {
                int n = Math.Min(Number, CompileLock[Index].Length - Offset);

                HasChanged(CompileLock[Index], Offset, DestPos, n);

                DestPos += n;
                Offset = 0;
                Index++;
                Number -= n;
            }
        }

        internal void AsString(Action<byte[]> ColonToken)
        {
            for (int i = 0; i < CompileLock.Length; i++)
                ColonToken(CompileLock[i]);
        }
    }

    /// <summary>
    /// A byte array that is either held in memory or read from a stream in chunks.
    /// </summary>
    internal class CInt32Id
    {
        private const int SqlInsertLock = FragmentEffect.TimerService;

        /// <summary>
        /// Memory mode: all the data. Stream mode: only chunk 0 is used, holding window bytes from
        /// FirstString on.
        /// </summary>
        private FragmentEffect CustomId;

        /// <summary>
        /// True in memory mode, false when bytes come from LastWritten through the window.
        /// </summary>
        private bool YyCheck;

        private long FirstString;
        private long Coloring;
        private int CantClose;
        private Stream LastWritten;

        /// <summary>
        /// Creates a new instance of the CInt32Id class.
        /// </summary>
        /// <param name="Supported">The array of bytes to be contained in the ByteArray.</param>
        public CInt32Id(FragmentEffect Supported)
        {
            CustomId = Supported;
            Coloring = Supported.InnerStream;

            YyCheck = true;
            FirstString = 0;
        }

        /// <summary>
        /// Creates a new instance of the CInt32Id class.
        /// </summary>
        public CInt32Id()
        {
            CustomId = new FragmentEffect(SqlInsertLock);

            YyCheck = false;
            FirstString = 1; //forces a read on first access.

            CantClose = 0;
        }

        public void OnDragEnter(Stream LastWarning)
        {
            LastWritten = LastWarning;
            Coloring = LastWritten.Length;

            FirstString = 1;
            CantClose = 0;
        }

        /// <summary>
        /// Gets the length of this ByteArray. Use this to iterate through the ByteArray.
        /// </summary>
        public int MapFunction
        {
            get
            {
                return (int)Coloring;
            }
        }

        public FragmentEffect SyncingFolder
        {
            get
            {
                // Stream mode holds only a window, so the whole array is unavailable and this
                // throws.
                if (!YyCheck) FlxMessages.ThrowException(FlxErr.ErrInternal);
                return CustomId;
            }
        }

        /// <summary>
        /// Reloads when the start lies before the window or the bytes left from IsComplex,
        /// CantClose - (IsComplex - FirstString), are not more than IsFaulted: with 65536 bytes at
        /// 0, 65530 for 4 leaves 6 and stays, while 65532 for 4 leaves 4 and reloads from 65532.
        /// </summary>
        private void TryGetRecord(long IsComplex, int IsFaulted)
        {
            if (FirstString > IsComplex || CantClose - (IsComplex - FirstString) <= IsFaulted)
            {
                LastWritten.Seek(IsComplex, SeekOrigin.Begin);
                    CantClose = (int)Math.Min(SqlInsertLock, Coloring - IsComplex);
                    CustomId.ReadCurrent(LastWritten, CantClose);
                FirstString = IsComplex;

                // Throws when the stream ends before IsFaulted bytes, e.g. 10 asked with 4 left.
                if (IsFaulted > CantClose) FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
        }

        public byte this[long Valuefff]
        {
            get
            {
                if (!YyCheck)
                {
                    TryGetRecord(Valuefff, 1);
                }

                    // Window-relative index; memory mode keeps FirstString at 0, so the index
                    // there is absolute.
                    return CustomId[Valuefff - FirstString];
                
            }
        }

        internal bool Concat(byte[] IsVirtualCall)
        {
            if (!YyCheck)
            {
                TryGetRecord(0, IsVirtualCall.Length);
            }

            // In stream mode InnerStream is the 65536 window capacity, not the data length.
            return CustomId.InnerStream > IsVirtualCall.Length && CustomId.TestRemove(IsVirtualCall);
        }

        internal string RunTestMethod(long SeatType, int IsDefType)
        {
            if (!YyCheck)
            {
                TryGetRecord(SeatType, IsDefType); 
            }
            return CustomId.MissingColon((int)(SeatType - FirstString), IsDefType);
        }

        internal void AnyCpuModule(Stream AcceptUrl, int Requires, int CurrentDomain)
        {
            GetNameForSize(Requires, CurrentDomain, (OffsetWidth, ImportFromFile) =>
            {
                CustomId.PopScanbeam(AcceptUrl, OffsetWidth, ImportFromFile);
            });
        }

        /// <summary>
        /// Memory mode handles the range in one step; stream mode takes at most 65536 bytes per
        /// step, loads each into the window, and passes its window-relative offset and length.
        /// </summary>
        private void GetNameForSize(int IndexFilePath, int AcceptLanguage, Action<int, int> IsErrorEnabled)
        {
            int Remaining = AcceptLanguage;
            int Index = IndexFilePath;

            while (Remaining > 0)
            {
                int n = YyCheck ? Remaining : Math.Min(Remaining, SqlInsertLock);

                if (!YyCheck)
                {
                    TryGetRecord(Index, n); 
                }

                IsErrorEnabled((int)(Index - FirstString), n);

                Remaining -= n;
                Index += n;
            }
        }


        /// <summary>
        /// Fills all of Postcode from this data starting at absolute ItemsMoved; a piece at
        /// absolute Index goes to Postcode offset Index - ItemsMoved.
        /// </summary>
        internal void MultipleTags(FragmentEffect Postcode, int ItemsMoved)
        {
            GetNameForSize(ItemsMoved, (int)Postcode.InnerStream, (BuildNumber, BackTitle) =>
                Postcode.EnterCallback(CustomId, BuildNumber, BackTitle, (int)(BuildNumber + FirstString - ItemsMoved)));
        }
    }
}
