/*
 * Wraps one 128-byte entry kept in a byte array. The entry holds a UTF-16 name in bytes 0 to 63
 * and that name's byte length plus 2 in byte 64. It also holds single bytes at 66 and 67, three
 * 32-bit fields at 68, 72 and 76, and unsigned 32-bit values at 116 and 120. The static helpers
 * read and write these fields at a base offset in any buffer, so an entry can sit inside a larger
 * array; the instance properties apply them to the wrapped array at offset 0. The value at 120 is
 * also cached in a field, which is copied back into the bytes just before the array is written
 * out.
 */
using System;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ObjectIdTypes
    {
        /// <summary>
        /// Size in bytes of one entry; TestValue fills exactly this many bytes (68 + 12 + 48).
        /// </summary>
        internal const int StateValid = 128;
        /// <summary>
        /// The wrapped bytes; the constructor keeps the caller's array itself, so changes made here
        /// show in the caller's array too.
        /// </summary>
        internal byte[] MaxAuthTimeBox;
        /// <summary>
        /// Cached copy of the value at 120, read once in the constructor; ForAllMembers stores it
        /// back before writing.
        /// </summary>
        internal long IntoAttribute;

        internal ObjectIdTypes(byte[] HasGet)
        {
            MaxAuthTimeBox = HasGet;
            IntoAttribute = ValueAsInt;
        }

        internal int FloatProperty
        {
            get
            {
                return FillType(MaxAuthTimeBox, 0);
            }

            set
            {
                // The stored byte is the length plus 2 and readers accept at most 64, so lengths 0
                // to 62 store 2 to 64 and anything else throws.
                if (value < 0 || (value) > 62)
                    XlsMessages.ThrowException(XlsErr.ErrTooManyEntries, value, 62);

                MaxAuthTimeBox[64] = (byte)(value + 2);
            }
        }

        internal string MapFunction
        {
            get
            {
                return TestHsla(MaxAuthTimeBox, 0);
            }

            set
            {
                // Padding to 32 chars makes GetBytes fill the whole 64-byte name area, clearing
                // what a longer earlier name left there.
                string S = value.PadRight(32, '\0');
                // Set before the bytes are written, so a name over 31 chars throws before the
                // buffer changes; "Root" gives length 8, stored as 10.
                FloatProperty = value.Length * 2;
                Encoding.Unicode.GetBytes(S, 0, S.Length, MaxAuthTimeBox, 0);
            }
        }

        internal void ForAllMembers(Stream LastChangeDate)
        {
            // Going through the ValueAsInt setter puts the cached value into bytes 120 to 123, so
            // a change made only to the field reaches the output.
            ValueAsInt = IntoAttribute;
            Sh.Write(LastChangeDate, MaxAuthTimeBox, 0, MaxAuthTimeBox.Length);
        }

        internal static int FillType(byte[] ImageLoader, int CorObjectValue)
        {
            int I = ImageLoader[64 + CorObjectValue];
            // Stored values outside 2..64 read as length 0, so a cleared entry decodes to an empty
            // name; a stored 10 gives 8 bytes, 4 chars.
            if (I < 2 || I > 64)
                return 0;
            else
                return I - 2;
        }

        internal static string TestHsla(byte[] Repeatinterval, int InputPolicy)
        {
            return System.Text.Encoding.Unicode.GetString(Repeatinterval, InputPolicy, FillType(Repeatinterval, InputPolicy));
        }

        internal static LeafUnion ReadFromString(byte[] OffsetTable, int ShowAsPopup)
        {
            return (LeafUnion)OffsetTable[66 + ShowAsPopup];
        }

        internal static long EndToEndTest(byte[] ScheduledItems, int AnyElement)
        {
            unchecked
            {
                // Little-endian unsigned 32-bit value; bytes 0x10, 0, 0, 0 give 16, and the uint
                // casts keep the long result from 0 to 4294967295.
                return ((uint)ScheduledItems[116 + AnyElement] + ((uint)ScheduledItems[117 + AnyElement] << 8) + ((uint)ScheduledItems[118 + AnyElement] << 16) + ((uint)ScheduledItems[119 + AnyElement] << 24));
            }
        }

        internal static void AsMapped(byte[] RegisterValue, int IDoWork, long RangeValidator)
        {
            unchecked
            {
                // Only the low 32 bits are stored; the unchecked casts drop any higher bits of the
                // long.
                int idx = 116 + IDoWork;
                RegisterValue[idx] = (byte)RangeValidator;
                RegisterValue[idx + 1] = (byte)(RangeValidator >> 8);
                RegisterValue[idx + 2] = (byte)(RangeValidator >> 16);
                RegisterValue[idx + 3] = (byte)(RangeValidator >> 24);
            }
        }

        internal static long Compile1(byte[] CanTransform, int OpenTime)
        {
            unchecked
            {
                return ((uint)CanTransform[120 + OpenTime] + ((uint)CanTransform[121 + OpenTime] << 8) + ((uint)CanTransform[122 + OpenTime] << 16) + ((uint)CanTransform[123 + OpenTime] << 24));
            }
        }

        internal static void AddMessage(byte[] CurrentRuleSet, int AskForContent, long MaxSideLength)
        {
            unchecked
            {
                int idx = 120 + AskForContent;
                CurrentRuleSet[idx] = (byte)MaxSideLength;
                CurrentRuleSet[idx + 1] = (byte)(MaxSideLength >> 8);
                CurrentRuleSet[idx + 2] = (byte)(MaxSideLength >> 16);
                CurrentRuleSet[idx + 3] = (byte)(MaxSideLength >> 24);
            }
        }

        internal static void TestValue(byte[] AutoReload, int AsyncState)
        {
            // Resets the entry at AsyncState: name, length and the bytes at 66 and 67 are zeroed,
            // the fields at 68, 72 and 76 get -1, and bytes 80 to 127 are zeroed.
            Array.Clear(AutoReload, AsyncState, 68);

            FlexCel.Core.ByteArrayConverter.SetUInt32(AutoReload, AsyncState + 68, -1);
            FlexCel.Core.ByteArrayConverter.SetUInt32(AutoReload, AsyncState + 72, -1);
            FlexCel.Core.ByteArrayConverter.SetUInt32(AutoReload, AsyncState + 76, -1);
            Array.Clear(AutoReload, AsyncState + 80, 48);
        }

        internal static int InitializeTest(byte[] FindBy, int BottomFrames)
        {
            return FlexCel.Core.ByteArrayConverter.GetInt32(FindBy, 68 + BottomFrames);
        }

        internal static void ReadLineInfo(byte[] KeysAsRegexs, int AttendeeCount, int FAILED)
        {
            FlexCel.Core.ByteArrayConverter.SetUInt32(KeysAsRegexs, 68 + AttendeeCount, FAILED);
        }

        internal static int ToInts(byte[] Abbreviated, int IsGenericTask)
        {
            return FlexCel.Core.ByteArrayConverter.GetInt32(Abbreviated, 72 + IsGenericTask);
        }

        internal static void ForceSync(byte[] EndTag, int RogueProperty, int FontHeight)
        {
            FlexCel.Core.ByteArrayConverter.SetUInt32(EndTag, 72 + RogueProperty, FontHeight);
        }

        internal static int WriteBySize(byte[] Important, int DeleteRole)
        {
            return FlexCel.Core.ByteArrayConverter.GetInt32(Important, 76 + DeleteRole);
        }

        internal static void IsErrorHandled(byte[] DbPath, int CacheDiscovery, int SubFlowMode)
        {
            FlexCel.Core.ByteArrayConverter.SetUInt32(DbPath, 76 + CacheDiscovery, SubFlowMode);
        }

        internal static PixelateData SafeToString(byte[] CorFunction, int Counter2)
        {
            return (PixelateData)CorFunction[67 + Counter2];
        }

        internal static void SetSave(byte[] XrdsUrl, int PrimaryKey, PixelateData CancelCommand)
        {
            XrdsUrl[67 + PrimaryKey] = (byte)CancelCommand;
        }

        internal LeafUnion PrefSize
        {
            get
            {
                return ReadFromString(MaxAuthTimeBox, 0);
            }
            set
            {
                MaxAuthTimeBox[66] = (byte)value;
            }
        }

        internal long DelayStatus
        {
            get
            {
                return EndToEndTest(MaxAuthTimeBox, 0);
            }
            set
            {
                AsMapped(MaxAuthTimeBox, 0, value);
            }
        }

        internal long ValueAsInt
        {
            get
            {
                return Compile1(MaxAuthTimeBox, 0);
            }
            set
            {
                AddMessage(MaxAuthTimeBox, 0, value);
                // Keeps the cache in step, so a later ForAllMembers does not overwrite this value
                // with an older one.
                IntoAttribute = value;
            }
        }

        internal int SigningHost
        {
            get
            {
                return InitializeTest(MaxAuthTimeBox, 0);
            }
            set
            {
                ReadLineInfo(MaxAuthTimeBox, 0, value);
            }
        }

        internal int NoSkipPrompt
        {
            get
            {
                return ToInts(MaxAuthTimeBox, 0);
            }
            set
            {
                ForceSync(MaxAuthTimeBox, 0, value);
            }
        }

        internal int SomeCoolValue
        {
            get
            {
                return WriteBySize(MaxAuthTimeBox, 0);
            }
            set
            {
                IsErrorHandled(MaxAuthTimeBox, 0, value);
            }
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal long ue78fd04445a446f2b2ad62e605332ec6 { get { return DelayStatus; } set { DelayStatus = value; } }
        /// <summary>
        /// Unlike ValueAsInt, this reaches only the cached field; bytes 120 to 123 change when
        /// ForAllMembers writes the entry.
        /// </summary>
        internal long he9843ed271a043e3b0854945577c582d { get { return IntoAttribute; } set { IntoAttribute = value; } }
        internal LeafUnion s1b486104630e4ee1962d79ba28fb3b6b { get { return PrefSize; } set { PrefSize = value; } }
        internal int t292300472a4f43c3b65934f11313266c { get { return SomeCoolValue; } set { SomeCoolValue = value; } }
        internal int t9893130af14547d491157483c5efb209 { get { return SigningHost; } set { SigningHost = value; } }
        internal int s6173901abcd841559daba25a0e330508 { get { return NoSkipPrompt; } set { NoSkipPrompt = value; } }
        #endregion
    }
}
