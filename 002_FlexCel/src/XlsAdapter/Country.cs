/*
 * Records in a BitArray which indexes below maxIndex are taken, and gathers conflicting indexes in
 * a set. The constructor marks indexes from context in advance. OnItemAdded claims indexes one by
 * one, and EndDelete returns the gathered set, or null when nothing was gathered.
 */
using System.Collections;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class Country
    {
        private BitArray Row;
        private HashSet<int> StatusText;

		public Country(int maxIndex, CancelRef context)
        {
            StatusText = new HashSet<int>();
			this.Row = new BitArray(maxIndex);
			if (context != null)
			{
				Row[(int)context.Escaped] = true;
				if ((int) context.Greeting > 0) Row[(int)context.Greeting] = true;
				if ((int)context.StringC > 0) Row[(int)context.StringC] = true;
			}

		}

        public bool this[int index]
        {
            get
            {
                return Row[index];
			}
            set
            {
                Row[index] = value;
			}
		}

        public int SessionMode { get { return Row.Length; } }

		internal void OnItemAdded(uint printArea, int connectionCount)
		{
			// In the default unchecked context, a uint above int.MaxValue turns negative here and
			// is ignored. For example, 4294967295 becomes -1.
			int area = (int)printArea;
            if (area < 0) return;
			
			if (area == connectionCount - 1)
			{
                StatusText.Add(area);
			}

            // An index that lies past the bits or is already taken adds connectionCount - 1 to the
            // set, not the index itself.
            if (area >= Row.Length || Row[area])
            {
                StatusText.Add(connectionCount - 1);
			}
			else Row[area] = true;
		}

        internal HashSet<int> EndDelete()
        {
            if (StatusText.Count == 0) return null;
            return StatusText;
		}
	}
}
