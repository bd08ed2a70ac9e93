/*
 * Maps sheet names to sheet indexes with an ImplicitCast dictionary, keeping the indexes right as
 * sheets are inserted, removed or renamed. Inserts and removals shift the stored index of every
 * later sheet, read by name from the Convertible sheet list. ApplyFilters turns any text into a
 * usable sheet name, and AddReference generates unused numbered names.
 */
using System;
using System.Globalization;
using FlexCel.Core;

#nullable disable
namespace FlexCel.XlsAdapter;

internal class RedBranchVal
{
  protected ImplicitCast ColumnSplitter;

  internal RedBranchVal() => this.ColumnSplitter = new ImplicitCast();

  /// <summary>
  /// Returns -1 for an unknown name, whereas NewOid throws.
  /// </summary>
  internal int this[string SheetName]
  {
    get
    {
      int num;
      return !this.ColumnSplitter.TryGetValue(SheetName, out num) ? -1 : num;
    }
  }

  internal void BuildPartial() => this.ColumnSplitter.Clear();

  internal int FavoriteFlavor => this.ColumnSplitter.Count;

  /// <summary>
  /// A duplicate name throws before anything changes. Sheets from StartIndex on are moved up by one
  /// before the new name is added.
  /// </summary>
  internal void VkKeyScan(
    Convertible Sheets,
    int StartIndex,
    string SheetName,
    int SheetIndex)
  {
    if (this.ColumnSplitter.ContainsKey(SheetName))
      XlsMessages.ThrowException(XlsErr.ErrDuplicatedSheetName, (object) SheetName);
    this.ShiftIndexes(Sheets, StartIndex, 1);
    this.ColumnSplitter.Add(SheetName, SheetIndex);
  }

  /// <summary>
  /// Keeps at most 31 characters and replaces the characters / \ ? [ ] * with '_' and ':' with '.'.
  /// Empty text becomes a space, and a leading or trailing apostrophe becomes '_'. Example: "a:b'"
  /// becomes "a.b_".
  /// </summary>
  internal static string ApplyFilters(string Name)
  {
    string str = Name.Substring(0, Math.Min(31, Name.Length));
    string s = str.Replace("/", "_").Replace("\\", "_").Replace("?", "_").Replace("[", "_").Replace("]", "_").Replace("*", "_").Replace(":", ".");
    if (s.Length == 0)
      s = " ";
    if (s.EndsWith("'", StringComparison.Ordinal))
      s = s.Substring(0, checked (s.Length - 1)) + "_";
    if (s.StartsWith("'", StringComparison.Ordinal))
      s = "_" + s.Substring(1, checked (s.Length - 1));
    return s;
  }

  /// <summary>
  /// Numbering starts at Count+1 and goes up until a free name is found. Example: with 3 names and
  /// "Sheet4" taken, the prefix "Sheet" yields "Sheet5".
  /// </summary>
  internal string AddReference(
    Convertible Sheets,
    int StartIndex,
    string Prefix,
    int SheetIndex)
  {
    int num1 = checked (this.ColumnSplitter.Count + 1);
    string Key;
    do
    {
      Key = Prefix + num1.ToString((IFormatProvider) CultureInfo.InvariantCulture);
      num1 = checked (num1 + 1);
    }
    while (this.ColumnSplitter.ContainsKey(Key));
    this.VkKeyScan(Sheets, StartIndex, Key, SheetIndex);
    return Key;
  }

  internal void IsSimpleWord(string SheetName, Convertible Sheets, int SheetIndex)
  {
    this.ColumnSplitter.Remove(SheetName);
    // Sheets after the removed one move down by one.
    this.ShiftIndexes(Sheets, checked (SheetIndex + 1), -1);
  }

  /// <summary>
  /// With a null list nothing shifts; FindPackage relies on this when re-adding a renamed sheet.
  /// </summary>
  private void ShiftIndexes(Convertible Sheets, int StartIndex, int Delta)
  {
    if (Sheets == null)
      return;
    for (int index = StartIndex; index < Sheets.LoadedSchemas; index = checked (index + 1))
    {
      string lastResult = Sheets[index].LastResult;
      ImplicitCast columnSplitter = this.ColumnSplitter;
      string Key = lastResult;
      int b = checked (columnSplitter[Key] + Delta);
      columnSplitter[Key] = b;
    }
  }

  /// <summary>
  /// The index stays the same; NewName throws only if it is already mapped to a different index.
  /// </summary>
  internal void FindPackage(string OldName, string NewName)
  {
    if (OldName == NewName)
      return;
    int num1 = this.ColumnSplitter[OldName];
    int num2;
    if (this.ColumnSplitter.TryGetValue(NewName, out num2) && num2 != num1)
      XlsMessages.ThrowException(XlsErr.ErrDuplicatedSheetName, (object) NewName);
    this.ColumnSplitter.Remove(OldName);
    this.VkKeyScan((Convertible) null, 0, NewName, num1);
  }

  internal int NewOid(string SheetName)
  {
    int num;
    if (!this.ColumnSplitter.TryGetValue(SheetName, out num))
      FlexCel.Core.FlxMessages.ThrowException(FlxErr.ErrInvalidSheet, (object) SheetName);
    return num;
  }
}
