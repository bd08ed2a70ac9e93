/*
 * Keeps the workbook's sheet records in repository, a by-name lookup of them in entries, and a
 * parallel list of per-sheet ids in indexStats, with the highest id in maxIndex. Inserting or
 * deleting a sheet updates all three. The id list is filled from record data or from HandleSee,
 * then sized and written back out as record 317. Before the id list is used, WriteToElement clears
 * it whenever its length differs from the sheet count, so ids that no longer match the sheets are
 * dropped instead of being written.
 */
using System;

namespace FlexCel.XlsAdapter;
#nullable disable
#pragma warning disable 1591 

internal class AppBarButton
{
  private TKeptXmlElementList flags;
  private readonly EntryThisSym entries = new EntryThisSym();
  private readonly RepositoryStub repository = new RepositoryStub();
  private readonly FlexCel.Core.RevisionInfo indexStats = new FlexCel.Core.RevisionInfo();
  /// <summary>
  /// Highest id held in indexStats, so that a newly inserted sheet takes maxIndex + 1.
  /// </summary>
  private uint maxIndex;

  internal RepositoryStub k568ce444e6bd4df49cc064dee3635576
  {
    get
    {
      return repository;
    }
  }

  internal AppBarButton()
  {
  }

  internal void NotNull(TBoundSheetRecord item)
  {
    entries.WriteLiteral(null, 0, item.p9cba288dbe00460eb37496d83aadb4dd, repository.h3afd4e0c73584368a0ef42f3ce351f21);
    repository.Teardown(item);
  }

  internal void SetTitle(IXlsStreamWriter writer, TSaveData context)
  {
    repository.SimpleType(writer, context, 0);
  }

  internal void ClampToByte(TPxlStream source, TPxlSaveData utils)
  {
    repository.AddBreakpoint(source, 0, utils);
  }

  internal void OnDeleteLine(IXlsStreamWriter writer, TSaveData context, int sheetIndex)
  {
    // Valid indexes run from 0 to the repository count minus one, and anything outside raises
    // ErrInvalidSheetNo with that range.
    if ((sheetIndex >= repository.h3afd4e0c73584368a0ef42f3ce351f21 || sheetIndex < 0))
    {
      XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, sheetIndex, 0, checked(repository.h3afd4e0c73584368a0ef42f3ce351f21 - 1));
    }
    repository[sheetIndex].SaveToStream(writer, context, 0);
  }

  internal long ShouldContain()
  {
    return repository.e279926d871864f6eb4fb720e18169eed;
  }

  internal long AsNamespaced(int sheetIndex)
  {
    if ((sheetIndex >= repository.h3afd4e0c73584368a0ef42f3ce351f21 || sheetIndex < 0))
    {
      XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, sheetIndex, 0, checked(repository.h3afd4e0c73584368a0ef42f3ce351f21 - 1));
    }
    return repository[sheetIndex].TotalStreamSize();
  }

  internal void VisitText(int position, int id, string name)
  {
    WriteToElement();
    // Ids are extended only when a list already exists, so an empty list stays empty.
    if ((indexStats.Count > 0))
    {
      maxIndex = checked(maxIndex + 1u);
      indexStats.Insert(position, checked((int)maxIndex));
      // Past 4112 entries, or past an id of 65534, the whole list is dropped because each id is
      // later written as a ushort. For example, maxIndex 65534 becomes 65535 and clears the list.
      if ((indexStats.Count > 4112 || maxIndex > 65534))
      {
        indexStats.Clear();
        maxIndex = 0;
      }
    }
    // The name produced by entries is stored in the new record that is inserted at position.
    string str = entries.CountFrom(repository, position, name, position);
    repository.HighlightLine(position, new TBoundSheetRecord(0, id, str));
  }

  internal void AddBoxing(int index)
  {
    WriteToElement();
    if ((indexStats.Count > 0))
    {
      // Removes the id at index so the list stays aligned with the sheets once the sheet itself is
      // removed.
      indexStats.RemoveAt(index);
    }
    entries.LogOff(repository.JobDeleted(index), repository, index);
    repository.DrawEllipse(index);
  }

  internal EntryThisSym e711527a3caed4833979afb6ee3337b0c
  {
    get
    {
      return entries;
    }
  }

  /// <summary>
  /// The index of the sheets by name: the same object as e711527a3caed4833979afb6ee3337b0c.
  /// </summary>
  internal EntryThisSym NameIndex => entries;

  /// <summary>
  /// The sheet entries: the same object as k568ce444e6bd4df49cc064dee3635576.
  /// </summary>
  internal RepositoryStub Items => repository;

  internal void DryRunTypeMap(TKeptXmlElement encoder)
  {
    TKeptXmlElementList.ForProperty(ref flags, encoder);
  }

  private void WriteToElement()
  {
    // The id list is usable only while it holds exactly one id per sheet.
    if (indexStats.Count != k568ce444e6bd4df49cc064dee3635576.h3afd4e0c73584368a0ef42f3ce351f21)
    {
      indexStats.Clear();
    }
  }

  /// <summary>A BOUNDSHEET record read from an xls file, under the name the record target adds it by (<see cref="NotNull"/>).</summary>
  internal void IsNullOrEmpty(TBoundSheetRecord item) { NotNull(item); }

  /// <summary>The TABID record read from an xls file, under the name the record target hands it by (<see cref="GuessHintType"/>).</summary>
  internal void EndOfLine3(MainDialog record) { GuessHintType(record); }

  internal void GuessHintType(MainDialog record)
  {
    maxIndex = 0u;
    for (int i = 0; (i < record.RecordData.Length); i = checked(i + 2))
    {
      uint value = checked((uint)(FlexCel.Core.ByteArrayConverter.GetUInt16(record.RecordData, i)));
      // A zero id discards the whole list and resets maxIndex, so none of the ids read so far are
      // kept.
      if (value <= 0u)
      {
        maxIndex = 0u;
        indexStats.Clear();
        return;
      }
      indexStats.Add(checked((int)value));
      if ((value > maxIndex))
      {
        maxIndex = value;
      }
    }
  }

  internal void HandleSee(uint value)
  {
    indexStats.Add(checked((int)value));
    if ((value > maxIndex))
    {
      maxIndex = value;
    }
  }

  internal long InstallPackage()
  {
    WriteToElement();
    // Returns size 0 when the list is too long or does not hold exactly one id per sheet, which
    // matches InternalDrop writing nothing in the same case.
    if ((indexStats.Count > 4112 || indexStats.Count != repository.h3afd4e0c73584368a0ef42f3ce351f21))
    {
      return 0L;
    }
    // For example, 3 ids give 4 + 6 = 10.
    return checked(4 + (2 * indexStats.Count));
  }

  internal int AddAction(int index)
  {
    WriteToElement();
    if (index >= indexStats.Count)
    {
      // With no stored id, index + 1 is returned, so index 0 on an empty list gives 1.
      return checked(index + 1);
    }
    return checked((int)(indexStats[index]));
  }

  internal void InternalDrop(IXlsStreamWriter writer)
  {
    WriteToElement();
    if ((indexStats.Count > 4112 || indexStats.Count != repository.h3afd4e0c73584368a0ef42f3ce351f21))
    {
      return;
    }
    // Writes record 317 with a length of two bytes per id, then each id as a ushort.
    writer.MakeVariable(317, checked((ushort)(2 * indexStats.Count)));
    for (int i = 0; (i < indexStats.Count); i = checked(i + 1))
    {
      writer.ExpandNodes(checked((ushort)(indexStats[i])));
    }
  }
}
