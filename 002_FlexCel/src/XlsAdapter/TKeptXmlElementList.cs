using System.Collections.Generic;

namespace FlexCel.XlsAdapter;

/// <summary>
/// A list that is created only when the first item is added, so a host that never gets an item
/// stays null.
/// </summary>
internal class TKeptXmlElementList
{
    private readonly List<TKeptXmlElement> Degrees;

    private TKeptXmlElementList()
    {
        Degrees = new List<TKeptXmlElement>();
    }

    /// <summary>
    /// Null items are ignored and never create the list.
    /// </summary>
    internal static void ForProperty(ref TKeptXmlElementList host, TKeptXmlElement encoder)
    {
        if (encoder == null)
        {
            return;
        }

        if (host == null)
        {
            host = new TKeptXmlElementList();
        }

        host.Degrees.Add(encoder);
    }

    internal int Count
    {
        get
        {
            return Degrees.Count;
        }
    }

    /// <summary>
    /// The number of items, under the name the chart writer (TXlsxChartWriter) and the xlsx writer (TXlsxWriter) use.
    /// </summary>
    internal int ib98cb857b4a14d809816e9a8ad575ee7
    {
        get
        {
            return Count;
        }
    }

    internal TKeptXmlElement this[int index]
    {
        get
        {
            return Degrees[index];
        }
    }

    /// <summary>
    /// Two lists are equal when they have the same count and each pair at the same position is
    /// equal; order matters.
    /// </summary>
    public override bool Equals(object obj)
    {
        var other = obj as TKeptXmlElementList;
        if (other == null)
        {
            return false;
        }

        if (Degrees.Count != other.Degrees.Count)
        {
            return false;
        }

        for (int i = 0; i < Degrees.Count; i++)
        {
            if (!Equals(Degrees[i], other.Degrees[i]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The hash is built from the items, so two lists that are equal by Equals hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            int Result = Degrees.Count;
            for (int i = 0; i < Degrees.Count; i++)
            {
                Result = Result * 31 + (Degrees[i] == null ? 0 : Degrees[i].GetHashCode());
            }
            return Result;
        }
    }

    /// <summary>
    /// The filter columns of an autofilter's kept children follow deleted columns (inserted ones when negative) at
    /// column at of the filter range; those of deleted columns go (<see cref="TKeptXmlElement.ShiftFilterColumn"/>).
    /// </summary>
    internal void ShiftFilterColumns(int at, int deleted)
    {
        for (int i = Degrees.Count - 1; i >= 0; i--)
        {
            if (!Degrees[i].ShiftFilterColumn(at, deleted)) Degrees.RemoveAt(i);
        }
    }

    /// <summary>
    /// Each item is cloned, so changes to the copy do not reach the source list.
    /// </summary>
    internal TKeptXmlElementList TodayAt()
    {
        var s1 = new TKeptXmlElementList();
        foreach (var item in Degrees)
        {
            s1.Degrees.Add((TKeptXmlElement)(object)TBaseRecord.CopyOrNull(item, null));
        }

        return s1;
    }

    /// <summary>
    /// A null source gives a null copy, which keeps an absent list absent.
    /// </summary>
    internal static TKeptXmlElementList GetRootScope(TKeptXmlElementList source)
    {
        if (source == null)
        {
            return null;
        }

        return source.TodayAt();
    }
}
