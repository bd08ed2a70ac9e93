/*
 * Keeps an ordered list of HandlerImpl entries and converts it to and from other forms.
 * GetWorkItem copies the list entry by entry, AddWidget writes entries out to a
 * TConditionalFormatValueList, and IgnoreResponse reads such a list back in. Equals and
 * GetHashCode both walk the entries in order, so lists with the same entries in the same order
 * match.
 */
using System.Collections.Generic;
using FlexCel.Core;



#nullable disable
namespace FlexCel.XlsAdapter;

internal class DefaultModel
{
    private readonly List<HandlerImpl> ReadObject = new List<HandlerImpl>();

    public int RemovalLength => ReadObject.Count;

    /// <summary>
    /// Builds a new list from each entry's BeginArray result. Each copied entry whose DomainLength
    /// is set then has that value passed, with LockToken, to Channel.ReplaceChar2.
    /// </summary>
    public DefaultModel GetWorkItem(CreateBug LockToken)
    {
        DefaultModel defaultCondFormattingImpl = new DefaultModel();
        for (int index = 0; index < ReadObject.Count; ++index)
        {
            defaultCondFormattingImpl.ResolveFile(ReadObject[index].BeginArray());
            if (defaultCondFormattingImpl[index].DomainLength != null)
                Channel.ReplaceChar2(defaultCondFormattingImpl[index].DomainLength, LockToken);
        }
        return defaultCondFormattingImpl;
    }

    public override bool Equals(object IsTopLevel)
    {
        if (!(IsTopLevel is DefaultModel defaultCondFormattingImpl) || defaultCondFormattingImpl.RemovalLength != RemovalLength)
            return false;
        for (int index = 0; index < defaultCondFormattingImpl.RemovalLength; ++index)
        {
            if (!object.Equals((object) ReadObject[index], (object)defaultCondFormattingImpl.ReadObject[index]))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Hash of the entries that Equals compares, so two lists that compare equal hash the same.
    /// </summary>
    public override int GetHashCode()
    {
        // The hash starts from the entry count, and a null entry adds 0. For example, two entries
        // hashing 5 and 7 give (2*31+5)*31+7 = 2084.
        int Result = RemovalLength;
        foreach (HandlerImpl v in ReadObject)
        {
            unchecked { Result = Result * 31 + (v == null ? 0 : v.GetHashCode()); }
        }
        return Result;
    }

    public void ResolveFile(HandlerImpl LocalTime)
    {
        // Null entries are dropped, so RemovalLength counts only real entries.
        if (LocalTime == null)
            return;
        ReadObject.Add(LocalTime);
    }

    public HandlerImpl this[int Warning] => ReadObject[Warning];

    /// <summary>
    /// Replaces this list with the other list's entries, which stay the same HandlerImpl
    /// references. A null argument leaves the list unchanged.
    /// </summary>
    public void OnFrameLeave(DefaultModel TestDataPath)
    {
        if (TestDataPath == null || TestDataPath.ReadObject == null)
            return;
        ReadObject.Clear();
        for (int index = 0; index < TestDataPath.RemovalLength; ++index)
            ReadObject.Add(TestDataPath.ReadObject[index]);
    }

    internal void AddWidget(
      ShellService BrokerID,
      TConditionalFormatValueList WhatsNearby,
      int MappedId)
    {
        WhatsNearby.Clear();
        // Entries before MappedId are skipped. With 4 entries and MappedId 1, the target gets 3
        // values; if MappedId is at or past the count, the target ends empty.
        for (int index = MappedId; index < RemovalLength; ++index)
            WhatsNearby.Add(ReadObject[index].RemoveJobs(BrokerID));
    }

    internal void IgnoreResponse(
      ExcelFile IncludeOutput,
      TConditionalFormatValueList CanRemove,
      bool ChildProperty)
    {
        // A null list leaves the entries untouched, even when ChildProperty is true. Otherwise
        // ChildProperty picks between replacing the entries and appending to them.
        if (CanRemove == null)
            return;
        if (ChildProperty)
            ReadObject.Clear();
        for (int index = 0; index < CanRemove.Count; ++index)
            ReadObject.Add(HandlerImpl.AddPrefix(IncludeOutput, CanRemove[index]));
    }
}
