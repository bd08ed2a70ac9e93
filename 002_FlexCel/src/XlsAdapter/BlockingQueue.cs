using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class BlockingQueue
    {
        readonly private byte[] ConditionRole;

        //Initial Data
        internal BlockingQueue()
        {
            ConditionRole = new byte[4];
        }

        /// <summary>
        /// The live backing array is returned, so writes to it change this object.
        /// </summary>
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
            // Two bytes, stored little-endian.
            get { return ConditionRole[0] + (ConditionRole[1] << 8); }
            set
            {
                FakeInputNode.ForApplication(ConditionRole, 0, value);
            }
        }

        internal long OnFirstWrite
        {
            get
            {
                int i = ConditionRole[2] + (ConditionRole[3] << 8);
                // Values above 8233 are rejected as a corrupt file.
                if (i > 8233) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                return i;
            }
            set
            {
                // Checked cast, so a long that does not fit in an int throws.
                FakeInputNode.ForApplication(ConditionRole, 2, checked((int)value));
            }
        }

        internal int OperationType
        {
            get { return ConditionRole.Length; }
        }
    }
}
