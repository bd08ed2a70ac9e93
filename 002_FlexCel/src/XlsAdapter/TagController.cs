/*
 * Keeps a list of ExitProcessor entries whose position serves as a handle. FindHandle and
 * LongFromYaml return the index of the first entry matching an integer pair or a string triple;
 * when none matches they append a new LeafUShort or ToggleSwitch and return its index. These
 * methods only append, so handles they returned earlier stay valid.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class TagController : List<ExitProcessor>
    {
        internal int FindHandle(int BadExtension, int ToolWindow)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].ShowWebPage(BadExtension, ToolWindow)) return i;
            }

            Add(new LeafUShort(BadExtension, ToolWindow));
            return Count - 1;
        }

        internal int LongFromYaml(string XOffset, string OwnerEmail, string Recoverable)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].VariableCurly(XOffset, OwnerEmail, Recoverable)) return i;
            }

            Add(new ToggleSwitch(XOffset, OwnerEmail, Recoverable));
            return Count - 1;
        }
    }
}
