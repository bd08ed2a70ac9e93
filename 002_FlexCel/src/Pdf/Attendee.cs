using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Stores data about as unicode charater and their encodings in a pdf file.
    /// </summary>
    /// <remarks>Most characters will only have one code (<see cref="Cattrs"/>). Some unicode characteres will
    /// have more than one code. This is called a ligature and it's used mostly in Arabic for combining two or more characters
    /// using only one code.</remarks>
    internal struct Attendee
    {
        #region Variables
        readonly public int Cattrs;

        readonly public int[] WrappedCommand; //ligatures. They will usually be empty as most characters have only 1 code. 
        #endregion

        #region Static Methods
        #endregion

        #region Instance Methods

        public Attendee(int CausesDirty)
        {
            this.Cattrs = CausesDirty;
            this.WrappedCommand = null;
        }

        public Attendee(int RecursionLimit, int[] NetType)
        {
            this.Cattrs = RecursionLimit;
            this.WrappedCommand = NetType;
        }

        /// <summary>
        /// Number of codes this character maps to: the main one plus any ligature codes.
        /// </summary>
        public int CaretBrush
        {
            get
            {
                if (WrappedCommand == null)
                    return 1;

                return 1 + WrappedCommand.Length;
            }
        }

        /// <summary>
        /// Index 0 is the main code and higher indexes go into the ligature array, so valid indexes
        /// run from 0 to CaretBrush - 1.
        /// </summary>
        internal int GetBodyBytes(int NullPointer)
        {
            if (NullPointer == 0) return Cattrs;
            return WrappedCommand[NullPointer - 1];
        }
        #endregion

        #region Private Methods
        #endregion

        #region Private Helper Classes
        #endregion

        #region Private Properties
        #endregion
    }
}
