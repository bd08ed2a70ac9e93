/*
 * Holds a four-byte little-endian buffer that stores two unsigned 16-bit fields. Bytes 0 and 1 are
 * read and written through Combine, and bytes 2 and 3 through OnFirstWrite. Every read of
 * OnFirstWrite raises an invalid-file error when the stored value is above 8233. ProgressSpeed
 * hands out the field itself, so writing into that array changes both properties. The properties
 * at the end forward to these members under other names.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class BlockingQueue
    {
        readonly private byte[] ConditionRole;

        //Initial Data
        internal BlockingQueue()
        {
            // The parameterless form leaves both fields at zero.
            ConditionRole = new byte[4];
        }

        internal byte[] ProgressSpeed
        {
            get { return ConditionRole; }
        }

        internal BlockingQueue(int IsEmptyChanged, int Schedule)
        {
            ConditionRole = new byte[4];

            Combine = IsEmptyChanged;
            OnFirstWrite = Schedule;
        }


        internal int Combine
        {
            // The low byte comes first, so stored bytes 0x34, 0x12 read as 0x1234, which is 4660.
            get { return ConditionRole[0] + (ConditionRole[1] << 8); }
            set
            {
                FlexCel.Core.LittleEndian.SetUInt16(ConditionRole, 0, value);
            }
        }

        internal long OnFirstWrite
        {
            get
            {
                int i = ConditionRole[2] + (ConditionRole[3] << 8);
                if (i > 8233) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                return i;
            }
            set
            {
                // The checked cast throws an OverflowException for a long outside int range before
                // any byte is written.
                FlexCel.Core.LittleEndian.SetUInt16(ConditionRole, 2, checked((int)value));
            }
        }

        internal int OperationType
        {
            // This is always 4, because both constructors allocate four bytes and the field is
            // readonly.
            get { return ConditionRole.Length; }
        }

        #region Under the names the loaders (TRecordLoader) use
        // Each stands for the member named in its comment.
        internal byte[] j05a187f95ee3429fa928d60e82ff5015 { get { return ProgressSpeed; } } // ProgressSpeed
        internal byte[] TransformLabel { get { return ProgressSpeed; } } // ProgressSpeed
        internal int b7830cd3a4bf2486d8c1d2887b05a7eeb { get { return OperationType; } } // OperationType
        internal int x48d8f661a6bd4c6493d6fb26a7a31ec1 { get { return Combine; } set { Combine = value; } } // Combine
        internal int RecordId { get { return Combine; } set { Combine = value; } } // Combine
        internal int AllChildren { get { return Combine; } set { Combine = value; } } // Combine
        internal long b7b1225bd2606487598b9e0a928813877 { get { return OnFirstWrite; } set { OnFirstWrite = value; } } // OnFirstWrite
        internal long InspectorType { get { return OnFirstWrite; } set { OnFirstWrite = value; } } // OnFirstWrite
        #endregion
    }
}
