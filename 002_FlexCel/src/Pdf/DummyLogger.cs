/*
 * Keeps an ordered list of Forwarder items and passes each call on to all of them in insertion
 * order. AddParent asks every item for a number, maps each non-negative one through
 * IconCache.MapWithRemap2 and joins the results with spaces. GetGacPaths and Publish call each
 * item's ShowNodes and TransformCall in turn. CheckState and ConfirmNumber look only at the first
 * item that is a Driver. Items are added through VarArgs and are never removed here.
 */
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Pdf;

internal class DummyLogger
{
    /// <summary>
    /// Insertion order decides the order of entries in AddParent's output and the order in which
    /// items are written.
    /// </summary>
    private readonly List<Forwarder> ThreadKey;

    internal int HasVariables
    {
        get
        {
            return ThreadKey.Count;
        }
    }

    internal DummyLogger()
    {
        ThreadKey = new List<Forwarder>();
    }

    internal string AddParent(Widget1 IndexBounds, DifferentItem2 Overview, bool StartDate)
    {
        StringBuilder stringBuilder = new StringBuilder();
        int hasVariables = HasVariables;
        int num = hasVariables - 1;
        for (int i = 0; i <= num; i = checked(i + 1))
        {
            // A negative result means this item adds nothing to the list; the base Forwarder
            // returns -1 whenever StartDate is true.
            int num2 = ThreadKey[i].ConvertToBson(IndexBounds, Overview, StartDate);
            if (num2 >= 0)
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(' ');
                }
                stringBuilder.Append(IconCache.MapWithRemap2(num2));
            }
        }
        // With no contributing items the result is empty rather than an empty bracketed array.
        if (stringBuilder.Length == 0)
        {
            return string.Empty;
        }
        // With StartDate true the bare space-separated list is returned; otherwise it is wrapped
        // between the OpenArray and CloseArray tokens.
        if (StartDate)
        {
            return stringBuilder.ToString();
        }
        return TPdfTokens.GetString(TPdfToken.OpenArray) + stringBuilder + TPdfTokens.GetString(TPdfToken.CloseArray);
    }

    internal void GetGacPaths(Widget1 IsEnum, DifferentItem2 ReadAs, AXmlText Identity)
    {
        int hasVariables = HasVariables;
        int num = hasVariables - 1;
        for (int i = 0; i <= num; i = checked(i + 1))
        {
            ThreadKey[i].ShowNodes(IsEnum, ReadAs, Identity);
        }
    }

    internal void Publish(Widget1 PageCount)
    {
        int hasVariables = HasVariables;
        int num = hasVariables - 1;
        for (int i = 0; i <= num; i = checked(i + 1))
        {
            ThreadKey[i].TransformCall(PageCount);
        }
    }

    internal void VarArgs(Forwarder OriginalXri)
    {
        ThreadKey.Add(OriginalXri);
    }

    internal bool CheckState()
    {
        foreach (Forwarder item in ThreadKey)
        {
            if (item is Driver)
            {
                return true;
            }
        }
        return false;
    }

    internal int ConfirmNumber(Widget1 OperationType, DifferentItem2 Encyclopedia)
    {
        foreach (Forwarder item in ThreadKey)
        {
            if (item is Driver driver)
            {
                // Only the first Driver is asked; later Drivers are ignored, and -1 is returned
                // when there is none.
                return driver.TestDeleteAll(OperationType, Encyclopedia);
            }
        }
        return -1;
    }
}
