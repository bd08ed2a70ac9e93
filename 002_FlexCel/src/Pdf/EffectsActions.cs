/*
 * Collects ProcSymIa64 annotations and renders them together with those from a TileData.
 * SetIndexerTest produces the space-separated reference array, and GatherMethods writes each
 * collected object with the given flag. UnmapSimple tells whether there is anything to write at
 * all.
 */
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Pdf;

internal class EffectsActions
{
    private readonly List<ProcSymIa64> SignInButton;
    internal EffectsActions()
    {
        SignInButton = new List<ProcSymIa64>();
    }

    private int Count
    {
        get
        {
            return SignInButton.Count;
        }
    }

    internal bool UnmapSimple(TileData data, int start, int end)
    {
        // Any collected annotation is enough; otherwise the answer comes from TestIndexOf for the
        // range.
        if (Count > 0)
            return true;

        return data.TestIndexOf(start, end);
    }

    internal string SetIndexerTest(SecondChrome x, PopType xref, TileData ts, int start, int end)
    {
        StringBuilder sb = new StringBuilder();

        {
            int count = Count;
            for (int i = 0; i < count; i++)
            {
                int num = SignInButton[i].IsATrueValue(xref);
                if (i > 0)
                    sb.Append(' ');
                sb.Append(BodyExpr.NameContains(num));
            }
        }

        string s = ts.GetAccessor(x, xref, start, end);
        // The TileData part is appended after the collected references, with a separating space.
        if (s.Length > 0)
        {
            sb.Append(' ');
            sb.Append(s);
        }


        // With nothing collected and nothing from TileData, the result is an empty string rather
        // than an empty array.
        if (sb.Length == 0)
            return "";

        return TPdfTokens.GetString(TPdfToken.OpenArray) + sb.ToString() + TPdfTokens.GetString(TPdfToken.CloseArray);
    }

    internal void GatherMethods(SecondChrome Writer, PopType xref, IntHashTable els, int currentFlag)
    {
        int count = Count;
        for (int i = 0; i < count; i++)
        {
            SignInButton[i].MockConfig = currentFlag;
            SignInButton[i].TestGetIndexes(Writer, xref, els);
        }
    }

    internal void TestEventFlow(ProcSymIa64 p)
    {
        SignInButton.Add(p);
    }
}
