/*
 * Holds five settings with property access and a copy method: an int defaulting to 8, a string, an
 * int defaulting to 0, a bool array, and a selection type defaulting to None.
 */
using System;
using System.Drawing.Imaging;
using FlexCel.Core;
using System.Drawing.Drawing2D;

namespace FlexCel.Core
{
    internal class TagCache
    {
        private int LogimelnoTrale = 8;
        private string SocketTimeout;
        private int ContactsGrid = 0;
        internal bool[] HashHandle;
        private TListBoxSelectionType LineBegin = TListBoxSelectionType.None;



        public TagCache()
        {
        }

        public TagCache(int IntroSent, string CollectionType, int LastCheckpoint, bool[] JobInstance, TListBoxSelectionType TestValue)
        {
            LogimelnoTrale = IntroSent;
            SocketTimeout = CollectionType;
            ContactsGrid = LastCheckpoint;
            HashHandle = JobInstance;
            LineBegin = TestValue;
        }

        public int SpaRoom10
        {
            get { return LogimelnoTrale; }
            set { LogimelnoTrale = value; }
        }

        internal string DateType
        {
            get { return SocketTimeout; }
            set { SocketTimeout = value; }
        }

        internal int DateTimeN
        {
            get { return ContactsGrid; }
            set { ContactsGrid = value; }
        }

        internal bool[] EventParsing
        {
            get { return HashHandle; }
            set { HashHandle = value; }
        }

        internal TListBoxSelectionType DateTimeField
        {
            get { return LineBegin; }
            set { LineBegin = value; }
        }


        /// <summary>
        /// Clones the bool array, so edits to the copy's array do not reach this instance, and a
        /// null array stays null. The ints and selection type are copied by value, and the string
        /// reference is shared.
        /// </summary>
        internal TagCache MakeCaption()
        {
            bool[] nb = HashHandle == null ? null : new bool[HashHandle.Length];
            if (nb != null) Array.Copy(HashHandle, nb, nb.Length);

            return new TagCache(LogimelnoTrale, SocketTimeout, ContactsGrid, nb, LineBegin);
        }

    }
}
