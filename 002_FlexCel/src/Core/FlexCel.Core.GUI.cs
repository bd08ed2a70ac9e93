/*
 * Provides a fixed-size circular stack plus static helpers for little-endian integers in byte
 * arrays, bit masks, clamping and byte-array comparison. DraftOrderItem keeps values in a ring.
 * Its top index wraps around, and its bottom index is pushed forward when the ring fills, so the
 * oldest entries are overwritten. The Preferences helpers are independent of each other and of the
 * stack. All of its readers and writers handle the least significant byte first.
 */
using System;
using FlexCel.Render;
using FlexCel.Core;

namespace FlexCel.Core
{
    #region types
    /// <summary>
    /// Ring of Modifications.Length slots that holds at most Length-1 values. With length 4,
    /// pushing five values leaves Underline=1, ClearAllData=2 and CanEvaluate=3, because each push
    /// that makes the top meet the bottom drops the oldest value.
    /// </summary>
    internal class DraftOrderItem<T>
    {
        private readonly T[] Modifications;

        private int ClearAllData; //next when we remove.
        private int Underline;    //where to insert
        /// <summary>
        /// Counts pushes minus pops. It is not reduced when the ring drops an old value, so it can
        /// exceed CanEvaluate.
        /// </summary>
        private int RunnerRaw; //how many to take.

        /// <summary>
        /// Number of values still held: the distance from ClearAllData forward to Underline, adding
        /// the array length when the top has wrapped below the bottom. Length 4, Underline 1 and
        /// ClearAllData 2 give 1+4-2=3.
        /// </summary>
        public int CanEvaluate
        {
            get
            {
                if (Underline >= ClearAllData) return Underline - ClearAllData;
                return Underline + Modifications.Length - ClearAllData;
            }
        }

        public DraftOrderItem(int AllNames)
        {
            Modifications = new T[AllNames];
        }

        /// <summary>
        /// Advances an index by one slot, wrapping from the last slot back to 0.
        /// </summary>
        private void BuildOptions(ref int TheProperty)
        {
            TheProperty = (TheProperty + 1)% Modifications.Length;
        }

        /// <summary>
        /// Adding Length before the modulo keeps the result non-negative: index 0 with length 4
        /// becomes 3.
        /// </summary>
        private void NullValue(ref int NextPage)
        {
            NextPage = (Modifications.Length + NextPage - 1)% Modifications.Length;
        }

        public void DelegateName(T JobDataMap)
        {
            Modifications[Underline] = JobDataMap;
            BuildOptions(ref Underline);

            RunnerRaw++;
            // The top caught up with the bottom after the write, so the bottom moves on and the
            // oldest value is lost; because of this, CanEvaluate never reads a full ring as empty.
            if (Underline == ClearAllData)
            {
                BuildOptions(ref ClearAllData);
            }
        }

        public T CreateManifest()
        {
            // The check uses the push count, not CanEvaluate, so popping past values the ring has
            // dropped does not throw.
            if (RunnerRaw <= 0) FlxMessages.ThrowException(FlxErr.ErrEmptyStack);
            RunnerRaw--;
            if (Underline != ClearAllData)
            {
                NullValue(ref Underline);
                return Modifications[Underline];
            }

            // Reached when the count is still positive but every retained value has already been
            // popped, which happens after older values were overwritten; the default of T is
            // returned and the indexes stay put.
            return default(T);
        }

        /// <summary>
        /// Copies the held values into a new array, oldest first, by stepping backwards from
        /// Underline and filling from the end; an empty ring gives an empty array.
        /// </summary>
        public T[] NoEvents2()
        {
            T[] ret = new T[CanEvaluate];

            int p = Underline;

            for (int i = ret.Length - 1; i >=0; i--)
            {
                NullValue(ref p);
                ret[i] = Modifications[p];

                // Meeting ClearAllData before the first slot is filled, or not ending on it, means
                // the indexes disagree with CanEvaluate, and this is reported as an internal
                // error.
                if (p == ClearAllData && i != 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
            }

            if (p != ClearAllData)
            {
				FlxMessages.ThrowException(FlxErr.ErrInternal);
            }

            return ret;
        }
    }
    #endregion

    #region Preferences

    internal static class Preferences
    {

        /// <summary>
        /// Adds ByExpressions to the unsigned 32-bit value at MiddleName and writes back only the
        /// low 32 bits, so sums past 0xFFFFFFFF wrap.
        /// </summary>
        internal static void IsWhitespace(byte[] SpaRoom3, int MiddleName, long ByExpressions)
        {
            long ByteTable = GetUsingList(SpaRoom3, MiddleName) + ByExpressions;
            EnforceMerge(SpaRoom3, MiddleName, ByteTable);
        }

        /// <summary>
        /// Reads an unsigned 16-bit value in the range 0 to 65535; bytes 0x34, 0x12 give 0x1234.
        /// </summary>
        internal static int CreateField(byte[] FillColor, int DataUnitType)
        {
            return (int)FillColor[DataUnitType] + ((int)FillColor[DataUnitType + 1] << 8);
        }

        /// <summary>
        /// Stores only the low 16 bits of ProductName; higher bits are dropped.
        /// </summary>
        internal static void InsertAt(byte[] IsFinal, int StatusLine, int ProductName)
        {
            IsFinal[StatusLine] = (byte)ProductName;
            IsFinal[StatusLine + 1] = (byte)(ProductName >> 8);
        }   

        /// <summary>
        /// Casting to long before shifting keeps a high top byte from making the result negative,
        /// so 0xFF at offset +3 gives at least 0xFF000000.
        /// </summary>
        internal static long GetUsingList(byte[] SerializerType, int SendEmails)
        {
            return SerializerType[SendEmails]
                + ((long)SerializerType[SendEmails + 1] << 8)
                + ((long)SerializerType[SendEmails + 2] << 16)
                + ((long)SerializerType[SendEmails + 3] << 24);
        }

        /// <summary>
        /// Reads eight bytes into a long; a last byte of 0x80 or more makes the result negative.
        /// </summary>
        internal static long BodyAsXml(byte[] TestClient, int Confirm)
        {
            return (TestClient[Confirm] << 0)
                + ((long)TestClient[Confirm + 1] << 8)
                + ((long)TestClient[Confirm + 2] << 16)
                + ((long)TestClient[Confirm + 3] << 24)
                + ((long)TestClient[Confirm + 4] << 32)
                + ((long)TestClient[Confirm + 5] << 40)
                + ((long)TestClient[Confirm + 6] << 48)
                + ((long)TestClient[Confirm + 7] << 56);
        }

        /// <summary>
        /// Same layout as GetUsingList but summed as int, so a top byte of 0x80 or more yields a
        /// negative value.
        /// </summary>
        internal static int GetMimeType(byte[] IsSubClass, int ValueIndexes)
        {
            return IsSubClass[ValueIndexes]
                + ((int)IsSubClass[ValueIndexes + 1] << 8)
                + ((int)IsSubClass[ValueIndexes + 2] << 16)
                + ((int)IsSubClass[ValueIndexes + 3] << 24);
        }

        /// <summary>
        /// Only the low 32 bits of BreakToken are stored; the bytes after offset +3 are untouched.
        /// </summary>
        internal static void EnforceMerge(byte[] AccessToken, int SummaryEvents, long BreakToken)
        {
            AccessToken[SummaryEvents] = (byte)BreakToken;
            AccessToken[SummaryEvents + 1] = (byte)(BreakToken >> 8);
            AccessToken[SummaryEvents + 2] = (byte)(BreakToken >> 16);
            AccessToken[SummaryEvents + 3] = (byte)(BreakToken >> 24);
        }

        internal static void OnSending(byte[] Values4, int LastEvent, long MissingElement)
        {
            Values4[LastEvent] = (byte)MissingElement;
            Values4[LastEvent + 1] = (byte)(MissingElement >> 8);
            Values4[LastEvent + 2] = (byte)(MissingElement >> 16);
            Values4[LastEvent + 3] = (byte)(MissingElement >> 24);
            Values4[LastEvent + 4] = (byte)(MissingElement >> 32);
            Values4[LastEvent + 5] = (byte)(MissingElement >> 40);
            Values4[LastEvent + 6] = (byte)(MissingElement >> 48);
            Values4[LastEvent + 7] = (byte)(MissingElement >> 56);
        }

        /// <summary>
        /// Returns Buttons+ServiceType clamped to TargetProperty..Stateless, testing the upper
        /// limit first. Buttons 5, ServiceType 10 and Stateless 12 give 12; a sum of -3 with
        /// TargetProperty 0 gives 0.
        /// </summary>
        internal static int GetJobListener(int Buttons, int ServiceType, int Stateless, int TargetProperty)
        {
            if (ServiceType + Buttons > Stateless)
            {
                Buttons = Stateless;
            }
            else if (ServiceType + Buttons < TargetProperty)
            {
                Buttons = TargetProperty;
            }
            else
            {
                Buttons += ServiceType;
            }
            return Buttons;
        }

        /// <summary>
        /// Bit mask for bit IsBsonMinKey when MaxAge is set, so true and 3 give 8; false always
        /// gives 0.
        /// </summary>
        internal static int TryGetEntry(bool MaxAge, int IsBsonMinKey)
        {
            return MaxAge ? 1 << IsBsonMinKey : 0;
        }

        ///<summary>
        ///Compares two byte[] for equality. If arguments are null, will return true if both are null, and false otherwise.
        ///</summary>
        internal static bool Stopping(byte[] Polygons, byte[] SpaRoom8)
        {
            // A null array counts as equal to an empty one, so null and a zero-length array
            // compare true.
            if (Polygons == null)
            {
                if (SpaRoom8 == null || SpaRoom8.Length == 0) return true;
                else return false;
            }

            if (SpaRoom8 == null)
            {
                if (Polygons.Length == 0) return true;
                else return false;
            }

            if (Polygons.Length != SpaRoom8.Length) return false;
            for (int i = 0; i < Polygons.Length; i++)
            {
                if (Polygons[i] != SpaRoom8[i]) return false;
            }

            return true;
        }

        ///<summary>
        ///Checks if IsFull is a subarray of ExitKind.
        ///</summary>
        internal static bool AddMapping(byte[] IsFull, byte[] ExitKind, int CallbackUri)
        {
            // Requires CallbackUri + IsFull.Length <= ExitKind.Length; an empty IsFull always
            // matches.
            for (int i = 0; i < IsFull.Length; i++ )
            {
                if (IsFull[i] != ExitKind[i + CallbackUri]) return false;
            }

            return true;
        }

        ///<summary>
        ///Compares two byte[] for inequality. It uses culture invariant comparisons to make sure the result is the same in all platforms.
        ///If arguments are null, will return -1 if first argument is null and 1 if second.
        ///</summary>
        internal static int IsValidName(byte[] MasterColumn, byte[] CaseSensitive)
        {
            // As in Stopping, null is treated like an empty array, so null against a zero-length
            // array gives 0.
            if (MasterColumn == null)
            {
                if (CaseSensitive == null || CaseSensitive.Length == 0) return 0;
                else return -1;
            }

            if (CaseSensitive == null)
            {
                if (MasterColumn.Length == 0) return 0;
                else return 1;
            }

            // Length decides first, so a shorter array sorts before a longer one whatever its
            // bytes; arrays of equal length are then compared as unsigned bytes.
            int ret = MasterColumn.Length.CompareTo(CaseSensitive.Length);
            if (ret != 0) return ret;

            for (int i = 0; i < MasterColumn.Length; i++)
            {
                if (MasterColumn[i] < CaseSensitive[i]) return -1;
                if (MasterColumn[i] > CaseSensitive[i]) return 1;
            }
            return 0;
        }

        /// <summary>
        /// Packs the flags into an int with the first argument as bit 0, so (true, false, true)
        /// gives 5; flags after the 32nd add nothing because the bit has shifted out to 0.
        /// </summary>
        internal static int AddDependency(params bool[] XrdsUrl)
        {
            int ret = 0;
            int bit = 1;
            for (int i = 0; i < XrdsUrl.Length; i++)
            {
                if (XrdsUrl[i]) ret |= bit;
                bit <<= 1;
            }
            return ret;
        }
    }
    #endregion
}
