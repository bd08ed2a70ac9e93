/*
 * Splits a comma-separated list of names, each optionally followed by ASC or DESC in any case,
 * into entries holding the name and a flag that is true only for DESC. A null list gives null.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal struct InternalLogger
	{
		internal string Committed1;
		internal bool DwFlags;

        public static InternalLogger[] EmitArrayNew(string func)
        {
            if (func == null) return null;

            string[] nameFilters = func.Split(new char[] { ',' });
            InternalLogger[] ret = new InternalLogger[nameFilters.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new InternalLogger();
                string nm = nameFilters[i].Trim();

                int spaceIdx = nm.LastIndexOf(' ');
                ret[i].Committed1 = nm;
                // A suffix is checked only when the last space is not the first character and at
                // least two characters follow it. "Price desc" gives Price with the flag set,
                // while "Price X" keeps the whole text as the name.
                if (spaceIdx > 0 && spaceIdx < nm.Length - 2)
                {
                    string mode = nm.Substring(spaceIdx + 1).Trim();
                    if (string.Equals(mode, "DESC", System.StringComparison.OrdinalIgnoreCase))
                    {
                        ret[i].DwFlags = true;
                        ret[i].Committed1 = nm.Substring(0, spaceIdx).Trim();
                    }
                    else if (string.Equals(mode, "ASC", System.StringComparison.OrdinalIgnoreCase))
                    {
                        ret[i].Committed1 = nm.Substring(0, spaceIdx).Trim();

                    }
                }
            }
            return ret;
        }
    }
}
