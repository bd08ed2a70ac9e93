/*
 * Parses a comma-separated list of sort items into name/direction pairs, one per entry, and
 * returns null for a null list.
 */
using System;

namespace FlexCel.Report
{
    internal struct OperationItem
    {
        internal string SaveFinished;
		internal bool ReconnInfo;

		public static OperationItem[] SetFieldProps(string SortList)
		{
			if (SortList == null) return null;

			string[] Tags = SortList.Split(',');
            OperationItem[] _Tags = new OperationItem[Tags.Length];
            for (int i = 0; i < _Tags.Length; i++)
            {
                _Tags[i] = new OperationItem();
                string s = Tags[i].Trim();
                int Index = s.LastIndexOf(' ');
                _Tags[i].SaveFinished = s;
                // The trailing word needs at least two characters. For "Name desc", the name
                // becomes "Name" and the flag is set. For "A B", the whole text is kept because
                // the word is too short.
                if (Index > 0 && Index < s.Length - 2)
                {
                    string pt = s.Substring(Index + 1).Trim();
                    if (String.Equals(pt, "DESC", StringComparison.OrdinalIgnoreCase))
                    {
                        _Tags[i].ReconnInfo = true;
                        _Tags[i].SaveFinished = s.Substring(0, Index).Trim();
                    }
                    else if (String.Equals(pt, "ASC", StringComparison.OrdinalIgnoreCase))
                    {
                        _Tags[i].SaveFinished = s.Substring(0, Index).Trim();
                    }
                }
            }
            return _Tags;
        }
    }
}
