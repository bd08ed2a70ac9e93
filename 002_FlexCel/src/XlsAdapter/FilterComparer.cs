using System;
using System.Collections.Generic;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.XlsAdapter;

/// <summary>
/// Keeps a list of tables by name, generating unique names when needed.
/// </summary>
internal class FilterComparer
{
	private int HaveName;
	private readonly SortedList<string, LeafEnumerate> ConfigsCmd = new(StringComparer.OrdinalIgnoreCase);


	/// <summary>
	/// Returns the number of items in this list.
	/// </summary>
	public int ToolLayer => ConfigsCmd.Count;

	/// <summary>
	/// Gets a new name that doesn't exists in a table.
	/// </summary>
	/// <param name="Name0">The desired name.</param>
	/// <param name="f">Returns true if a name is already taken elsewhere. Can be null.</param>
	/// <returns>A name that is not in the list.</returns>
	private string FileSummaries(string Name0, Func<string, bool> f)
	{
		// Returns Name0 unchanged when it is free both in this list and in the callback.
		string result = Name0;
		while (true)
		{
			int index = ConfigsCmd.IndexOfKey(result);
			if (index >= 0)
			{
				// A taken name is split into base and trailing number, then keys sharing that
				// base raise x to the largest suffix seen.
				SplitNameAndNumber(result, out string s, out long x);
				// Names with the same base need not sit next to each other in sort order, so
				// every key is checked.
				for (int j = index + 1; j < ConfigsCmd.Count; j++)
				{
					UpdateMaxSuffix(j, s, ref x);
				}
				for (int i = index - 1; i >= 0; i--)
				{
					UpdateMaxSuffix(i, s, ref x);
				}

				x = SkipTakenSuffixes(f, s, x);
				// Example: with "Table1" and "Table3" present, asking for "Table1" gives base
				// "Table", x 3, and returns "Table4".
				return s + (x + 1).ToString(CultureInfo.InvariantCulture);
			}

			if (f == null || !f(result))
			{
				return result;
			}

			// Free in this list but taken elsewhere: append the first suffix the callback reports
			// as free, then loop to check that name here too.
			result = Name0 + (SkipTakenSuffixes(f, Name0, 0) + 1).ToString(CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Advances x past every suffix the callback reports as taken; with a null callback x is
	/// returned unchanged.
	/// </summary>
	private static long SkipTakenSuffixes(Func<string, bool> f, string name0, long x)
	{
		while (f != null && f(name0 + (x + 1).ToString(CultureInfo.InvariantCulture))) x++;
		return x;
	}

	private bool UpdateMaxSuffix(int i, string s1, ref long x)
	{
		{
			SplitNameAndNumber(ConfigsCmd.Keys[i], out string s2, out long x2);
			if (!String.Equals(s2, s1, StringComparison.OrdinalIgnoreCase)) return false;
			if (x2 > x) x = x2;
			return true;
		}
	}

	/// <summary>
	/// A name with no trailing digits counts as suffix 1, so "Table" and "Table2" share base
	/// "Table". An all-digit name gives an empty base.
	/// </summary>
	private static void SplitNameAndNumber(string s, out string s1, out long x)
	{
		s1 = "";
		x = 0;
		if (String.IsNullOrEmpty(s)) return;
		int pos = s.Length - 1;
		while (pos >= 0 && Char.IsDigit(s, pos)) pos--;
		s1 = s.Substring(0, pos + 1);
		if (pos + 1 >= s.Length) x = 1;
		else x = Convert.ToInt64(s.Substring(pos + 1));
	}

	/// <summary>
	/// Hands out ids one above the highest seen so far.
	/// </summary>
	public int NoTasksPrompt()
	{
		HaveName++;
		return HaveName;
	}

	/// <summary>
	/// Raises the counter so later ids never collide with an id already in use.
	/// </summary>
	public void TestWhereBIsB(int id)
	{
		if (id > HaveName) HaveName = id;
	}

	/// <summary>
	/// Renames to a unique name before adding, so the Add below never throws for a name already in
	/// this list.
	/// </summary>
	public void TestWhereB(LeafEnumerate tableStyleInfo, Func<string, bool> f)
	{
		tableStyleInfo.MaxAuthAge = FileSummaries(tableStyleInfo.MaxAuthAge, f);
        tableStyleInfo.StateEdit = tableStyleInfo.MaxAuthAge;
        ConfigsCmd.Add(tableStyleInfo.MaxAuthAge, tableStyleInfo);
        if (tableStyleInfo.FooBar > HaveName) HaveName = tableStyleInfo.FooBar;
    }

	internal void RemoveTable(string name)
	{
		ConfigsCmd.Remove(name);
	}

	/// <summary>
	/// Gets the index of the style matching this name.
	/// </summary>
	/// <param name="name">Style name.</param>
	/// <returns>-1 if not found.</returns>
	public int GoToFile1(string name) => ConfigsCmd.IndexOfKey(name);

	/// <summary>
	/// Gets if this contains a styles with a given name.
	/// </summary>
	/// <param name="name">Style Name.</param>
	/// <returns>True if it contains that style.</returns>
	public bool NewBrowser(string name) => ConfigsCmd.ContainsKey(name);
	/// <summary>
	/// Gets the item that matches this name.
	/// </summary>
	/// <param name="name">The table style name.</param>
	/// <param name="tableStyleInfo">The table style structure of this name.</param>
	public bool LoadPlugins(string name, out LeafEnumerate tableStyleInfo) => ConfigsCmd.TryGetValue(name, out tableStyleInfo);

	/// <summary>
	/// Gets the id associated with the table with this name.
	/// </summary>
	/// <param name="name">The table name.</param>
	/// <returns>The id associated with this table.</returns>
	public Guid TestUnion(string name)
	{
		if (!ConfigsCmd.TryGetValue(name, out LeafEnumerate pt)) FlxMessages.ThrowException(FlxErr.ErrTableNotFound, name);
		return pt.Connected;
	}

	/// <summary>
	/// Modifies the name of a table.
	/// </summary>
	/// <param name="oldName">Current name fo the table.</param>
	/// <param name="newName">New name of the table.</param>
	/// <param name="f">Will be called if 'newName' is already taken, to generate a new name that doesn't exists yet. Can be null if no call back is needed.</param>
	internal void RenameTable(string oldName, ref string newName, Func<string, bool> f)
	{
		if (!ConfigsCmd.TryGetValue(oldName, out LeafEnumerate tableInfo)) FlxMessages.ThrowException(FlxErr.ErrTableNotFound, oldName);
		// The old name is removed first so a rename to the same name, or a case-only change, does
		// not clash with itself.
		ConfigsCmd.Remove(oldName);

		newName = FileSummaries(newName, f);
		tableInfo.StateEdit = newName;
		tableInfo.MaxAuthAge = tableInfo.StateEdit;
        ConfigsCmd.Add(tableInfo.StateEdit, tableInfo);
	}
}
