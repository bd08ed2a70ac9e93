/*
 * Holds four unrelated internal helpers. The first is a bounded stack over a ring buffer that
 * drops its oldest entry when it wraps. The second is a set of little-endian byte-array readers,
 * writers and comparers, along with bit packing and clamping. The third is a case-insensitive
 * registry of SafeDictionary entries keyed by their ArrayType names. The last is a comparer that
 * puts nulls first.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Last-in-first-out store over a fixed ring: once pushes wrap onto m_Pop the oldest entry is
    /// dropped, so at most capacity-1 items are kept.
    /// </summary>
    internal class SimpleProperty<T>
    {
        readonly T[] m_Stack;
        int m_Pop;
        int m_Push;
        /// <summary>
        /// Counts pushes minus pops and is not lowered when an old entry is dropped, so it can
        /// exceed Terminal.
        /// </summary>
        int m_StackSize;

        /// <summary>
        /// Items kept from m_Pop up to m_Push, with wrap. With capacity 4, pushing A, B, C, D wraps
        /// m_Push to 0 and moves m_Pop to 1, giving 0+4-1 = 3 items: B, C, D.
        /// </summary>
        public int Terminal
        {
            get { return (m_Push>=m_Pop)?
                    m_Push-m_Pop : m_Push+m_Stack.Length-m_Pop; }
        }

        public SimpleProperty(int capacity)
        {
            m_Stack = new T[capacity];
        }

        private void IncPointer(ref int pointer)
        {
            pointer = (pointer + 1) % m_Stack.Length;
        }

        private void DecPointer(ref int pointer)
        {
            pointer = (m_Stack.Length + pointer - 1) % m_Stack.Length;
        }

        public void ItemStar3(T text)
        {
            m_Stack[m_Push] = text;
            IncPointer(ref m_Push);
            m_StackSize++;

            // Push caught up with the oldest slot, so that item is dropped; otherwise a full ring
            // would look empty to Terminal.
            if (m_Push == m_Pop)
                IncPointer(ref m_Pop);
        }

        public T Semicolon()
        {
            // The guard uses the push counter rather than Terminal, so a stack whose old items
            // were dropped still gets past it.
            if (m_StackSize <= 0)
                FlxMessages.ThrowException(FlxErr.ErrEmptyStack);

            m_StackSize--;
            if (m_Push != m_Pop)
            {
                DecPointer(ref m_Push);
                return m_Stack[m_Push];
            }

            // Reached when the counter is positive but the ring is empty because earlier items
            // were dropped.
            return default(T);
        }

        /// <summary>
        /// Returns the kept items oldest first by walking back from m_Push and filling from the
        /// end; the walk must reach m_Pop exactly at index 0, or ErrInternal is raised.
        /// </summary>
        public T[] FindUsername()
        {
            T[] result = new T[this.Terminal];

            int pointer = m_Push;
            for (int i = result.Length - 1; i >= 0; i--)
            {
                DecPointer(ref pointer);

                result[i] = m_Stack[pointer];

                if (pointer == m_Pop && i != 0)
                    FlxMessages.ThrowException(FlxErr.ErrInternal);

            }
            if (pointer != m_Pop)
                FlxMessages.ThrowException(FlxErr.ErrInternal);

            return result;
        }
    }

     #region XlcVarIntBase
        /// <summary>
        /// Little endian helpers to read, write and compare primitives in byte arrays.
        /// </summary>
        internal static class NotJson1
        {
            #region uint increment
            /// <summary>
            /// Adds to the unsigned 32-bit value and stores the low 32 bits back, so 4294967295
            /// plus 1 stores 0.
            /// </summary>
            internal static void TestValue(byte[] buffer, int offset, long value)
            {
                long newValue = GetUsername(buffer, offset) + value;
                GetMethod(buffer, offset, newValue);
            }
            #endregion

            #region short
            /// <summary>
            /// Two bytes, low byte first, giving 0 to 65535; TestEnum writes the low 16 bits back.
            /// </summary>
            internal static int RemoveCalendar(byte[] buffer, int offset)
            {
                return buffer[offset] + (buffer[offset + 1] << 8);
            }

            internal static void TestEnum(byte[] buffer, int offset, int value)
            {
                buffer[offset] = (byte)(value);
                buffer[offset + 1] = (byte)(value >> 8);
            }

            #endregion

            #region uint

            internal static long GetUsername(byte[] buffer, int offset)
            {
                // The int sum goes negative when the top byte is 0x80 or more; the uint cast turns
                // FF FF FF FF from -1 into 4294967295.
                return (uint)(buffer[offset] + (buffer[offset + 1] << 8) + (buffer[offset + 2] << 16) + (buffer[offset + 3] << 24));
            }
            #endregion

            #region ULong
            internal static long Written(byte[] buffer, int offset)
            {
                // Bytes from offset+3 up are widened to long before shifting so bits above 31
                // survive.
                return buffer[offset] + (buffer[offset + 1] << 8) + (buffer[offset + 2] << 16) + ((long)buffer[offset + 3] << 24)
                    + ((long)buffer[offset + 4] << 32) + ((long)buffer[offset + 5] << 40) + ((long)buffer[offset + 6] << 48) + ((long)buffer[offset + 7] << 56);
            }
            #endregion

            #region int

            internal static int StringTest1(byte[] Buffer, int Offset)
            {
                return Buffer[Offset] + (Buffer[Offset + 1] << 8) + (Buffer[Offset + 2] << 16) + (Buffer[Offset + 3] << 24);
            }

            internal static void GetMethod(byte[] Buffer, int Offset, long Value)
            {
                Buffer[Offset] = (byte)(Value);
                Buffer[Offset + 1] = (byte)(Value >> 8);
                Buffer[Offset + 2] = (byte)(Value >> 16);
                Buffer[Offset + 3] = (byte)(Value >> 24);
            }
            #endregion

            #region "Long"
            internal static void DisableTimer(byte[] buffer, int offset, long value)
            {
                buffer[offset] = (byte)(value);
                buffer[offset + 1] = (byte)(value >> 8);
                buffer[offset + 2] = (byte)(value >> 16);
                buffer[offset + 3] = (byte)(value >> 24);

                buffer[offset + 4] = (byte)(value >> 32);
                buffer[offset + 5] = (byte)(value >> 40);
                buffer[offset + 6] = (byte)(value >> 48);
                buffer[offset + 7] = (byte)(value >> 56);
            }
            #endregion

            internal static int GetWindowLong(int HWND, int testWidth, int max, int min)
            {
                // Adds testWidth to HWND and clamps to [min, max], with max checked first: 5+10
                // with max 12 gives 12.
                if (testWidth+HWND>max) HWND= max;
                else
                    if (testWidth+HWND<min) HWND=min;
                    else HWND+=testWidth;

                return HWND;
            }

            internal static int ConvertCatch(bool cursor, int levels)
            {
                // The bit at position levels, or 0 when cursor is false: levels 3 gives 8.
                return cursor ? 1 << levels : 0;
            }


            #region Array Comparison
            internal static bool IsGeneral(byte[] BB, byte[] BB2)
            {
                if (BB == null) return BB2 == null || BB2.Length == 0;
                if (BB2 == null) return BB.Length == 0;

                if (BB.Length != BB2.Length) return false;

                for (int i = 0; i < BB.Length; i++)
                {
                    if (BB[i] != BB2[i]) return false;
                }

                return true;
            }

            internal static bool DoubleQuotes(byte[] BB, byte[] BB2, int Offset)
            {
                // BB2 needs at least Offset + BB.Length bytes, or indexing throws.
                for (int i = 0; i < BB.Length; i++)
                {
                    if (BB[i] != BB2[i + Offset]) return false;
                }

                return true;
            }

            internal static int IsCapped(byte[] x, byte[] y)
            {
                if (x == null) return (y == null || y.Length == 0) ? 0 : -1;
                if (y == null) return x.Length == 0 ? 0 : 1;

                // Orders by length first, then byte by byte, so {9} sorts before {1, 0}; null
                // sorts as empty.
                int res = x.Length.CompareTo(y.Length);
                if (res != 0) return res;

                for (int i = 0; i < x.Length; i++)
                {
                    if (x[i] < y[i]) return -1;
                    if (x[i] > y[i]) return 1;
                }

                return 0;
            }
            #endregion

            internal static int UnDeleteQuery(params bool[] flags)
            {
                int res = 0;

                int val = 1;
                for (int i = 0; i < flags.Length; i++)
                {
                    if (flags[i]) res |= val;
                    // The first flag becomes bit 0: (true, false, true) gives 5. After 32 flags
                    // val has shifted out to 0, so later flags add nothing.
                    val = val << 1;
                }
                return res;
            }
        }

        #endregion


     

    internal sealed class ScheduledTask
    {
        /// <summary>
        /// Both tables ignore case; m_KeyTable holds an entry under ArrayType.Name only when that
        /// differs from InternalName.
        /// </summary>
        readonly Dictionary<string, SafeDictionary> m_HTable;
        readonly Dictionary<string, SafeDictionary> m_KeyTable;

        public ScheduledTask()
        {
            m_HTable = new Dictionary<string, SafeDictionary>(StringComparer.OrdinalIgnoreCase);
            m_KeyTable = new Dictionary<string, SafeDictionary>(StringComparer.OrdinalIgnoreCase);
        }

        public void ReadFatMethod(SafeDictionary data)
        {
            // Dictionary.Add throws on a key already present, so each name can be registered only
            // once.
            m_HTable.Add(data.ArrayType.InternalName, data);
            if (data.ArrayType.Name!= data.ArrayType.InternalName)
            m_KeyTable.Add(data.ArrayType.Name, data);
        }

        public SafeDictionary FromHex(string directiveName)
        {
            SafeDictionary data;
            if (!m_HTable.TryGetValue(directiveName, out data)) return null;
            return data; 
        }

        public SafeDictionary BitNotTest(string directiveName)
        {
            SafeDictionary data;
            // A hit in the internal-name table counts only when that entry's Name equals its
            // InternalName, so an entry is found here by Name alone.
            if (!m_KeyTable.TryGetValue(directiveName, out data)) 
            {
                if (!m_HTable.TryGetValue(directiveName, out data)) return null;
                if (data.ArrayType.Name!=data.ArrayType.InternalName) return null;
            }
            return data; 
        }
        public void GetHmacLength()
        {
            m_HTable.Clear();
            m_KeyTable.Clear();
        }

        internal bool NoStream(string name)
        {
            var Tag1 = FromHex(name);
            if (Tag1 == null) return false;

            m_KeyTable.Remove(Tag1.ArrayType.Name);
            m_HTable.Remove(name);
            return true;
        }
    }

    internal class ConfigB<T>: IComparer<T> where T: IComparable<T> 
    {
        #region IComparer Members

        public int Compare(T x, T y)
        {
            // Nulls sort before any value and equal each other.
            if (x == null)
            {
                if (y == null) return 0;
                return -1;
            }
            if (y == null) return 1;
            return x.CompareTo(y);
        }

        #endregion
    }
}
