using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.XlsAdapter
{

	/// <summary>
	/// The list of sheets stored in the xls file.
	/// </summary>
	internal class LinqDeepGraph
	{
		/// <summary>
		/// Maps each sheet name to its position; lookups go through CodedIndex, which the index
		/// comment says is case insensitive.
		/// </summary>
		protected CodedIndex sheetsDic;

        internal LinqDeepGraph()
		{
			sheetsDic = new CodedIndex();
		}

		/// <summary>
		/// Returns the index (in the SheetsList property) of a given sheet.
		/// The search is case insensitive. This function returns -1 if the sheet is not found.
		/// </summary>
		/// <param name="SheetName">Name of the Sheet. This name does not have the exclamation that separates the sheet name from a cell address.</param>
		/// <returns>Index of the sheet in the list or -1 if it is not found.</returns>
		internal int this[string SheetName]
		{
			get
			{
				int i;
				if (!sheetsDic.TryGetValue(SheetName, out i)) return -1;
				return i;
			}
		}

		/// <summary>
		/// Clears the names in the list. Used to rebuild the list.
		/// </summary>
		internal void WriteRawValue()
		{
			sheetsDic.Clear();
		}

		/// <summary>
		/// Number of SheetNames in the list.
		/// </summary>
		internal int IsInitOnly {get {return sheetsDic.Count;}}

		/// <summary>
		/// Adds a new sheetname to the list.
		/// </summary>
		/// <param name="MaxOutlineAcrossDifferentMergeMethods">Index (pos) in the list to add this name.</param>
		/// <param name="SheetName">Name of the sheet (without the exclamation point).</param>
		/// <param name="AssoPos">Serial Position in the workbook of this sheet. Used to renew external links if sheets are inserted into the workbook.</param>
		internal void TestArrayEmpty(KeyFrame aList, int MaxOutlineAcrossDifferentMergeMethods, string SheetName, int AssoPos)
		{
			// Duplicate names throw, and this check happens before positions are moved, so a
			// failure leaves the list unchanged.
			if (sheetsDic.ContainsKey(SheetName)) 
			{
				XlsMessages.ThrowException(XlsErr.ErrDuplicatedSheetName, SheetName);
			}
			// Sheets from the insertion point on move one place later before the new name takes
			// that position.
			UpdateItems(aList, MaxOutlineAcrossDifferentMergeMethods, 1);
			sheetsDic.Add(SheetName, AssoPos);
		}


		/// <summary>
		/// Corrects a sheet name so it doesn't have any illegal characters.
		/// </summary>
		/// <param name="SheetName">Name of the sheet</param>
		/// <returns>A valid sheet name.</returns>
		internal static string PushFront(string SheetName)
		{
			// Keeps at most 31 characters and swaps the characters that are not allowed; a colon
			// becomes a period, not an underscore.
			string S = SheetName.Substring(0, Math.Min(31, SheetName.Length));
			S = S.Replace("/", "_").Replace("\\", "_").Replace("?", "_").Replace("[", "_").Replace("]", "_").Replace("*", "_").Replace(":", ".");
			// An empty name becomes a single space so the result is never empty.
			if (S.Length == 0) S = " ";
			// A name may not begin or end with an apostrophe, so those are changed to underscores.
			if (S.EndsWith("'", StringComparison.Ordinal)) S = S.Substring(0, S.Length - 1) + "_";
			if (S.StartsWith("'", StringComparison.Ordinal)) S = "_" + S.Substring(1);

			return S;
		}


		/// <summary>
		/// Adds a new sheetname to the list.
		/// </summary>
		/// <param name="aList">Number of sheets for each workbook in extern references.</param>
		/// <param name="Position">Index (pos) in the list to add this name.</param>
		/// <param name="DefaultPath">Path used to generate new sheetnames.</param>
		internal string ToGenerator(KeyFrame aList, int Position, string DefaultPath, int AssoPos)
		{
			// Numbering starts at count + 1 and goes up until it finds a free name, so with Sheet1
			// and Sheet3 present it tries Sheet3 and then picks Sheet4.
			int i = sheetsDic.Count + 1; 
			string Name;
			do
			{
				Name = DefaultPath + i.ToString(CultureInfo.InvariantCulture);
				i++;
			}
			while (sheetsDic.ContainsKey(Name));

			TestArrayEmpty(aList, Position, Name, AssoPos);
			return Name;
		}

		/// <summary>
		/// Removes a sheetname from the list.
		/// </summary>
		/// <param name="aList">Remove name from this ExternSheetList.</param>
        internal void UpdateCalendar(string anItem, KeyFrame aList, int ObjectName)
        {
            sheetsDic.Remove(anItem);
			// Sheets after the removed one each move one place earlier.
			UpdateItems(aList, ObjectName + 1, -1);
		}

        private void UpdateItems(KeyFrame aList, int aFirstToModify, int aDeltaLines)
        {
            if (aList == null) return;

			// aList must already be in the new order, since each entry's name is looked up to
			// change its stored position.
			for (int i = aFirstToModify; i < aList.Changing; i++)
			{
				string sn = aList[i].OutStream;
				sheetsDic[sn] = sheetsDic[sn] + aDeltaLines;
			}
		}

        /// <summary>
        /// Renames a sheetname.
        /// Warning!!! This function won't update referenced areas in other sheets or names. Call ExcelFile.RenameSheet instead.
        /// </summary>
        internal void TestLessThan(string aOldName, string aNewName)
        {
            if (aOldName == aNewName) return;
            // Throws if the old name is not in the list.
            int pos = sheetsDic[aOldName];
            int tmp;

            // Renaming to a name that maps to the same position, such as a change of case only, is
            // allowed.
            if (sheetsDic.TryGetValue(aNewName, out tmp) && tmp != pos)
            {
                XlsMessages.ThrowException(XlsErr.ErrDuplicatedSheetName, aNewName);
            }


            sheetsDic.Remove(aOldName);

            // With a null list, no other positions change, so the sheet keeps its slot.
            TestArrayEmpty(null,0, aNewName, pos);
        }

        /// <summary>
        /// Gets the current position for a given sheetname
        /// </summary>
		internal int KeyTypeName(string aSheetName)
		{
			int pos;
			if (!sheetsDic.TryGetValue(aSheetName, out pos)) FlxMessages.ThrowException(FlxErr.ErrInvalidSheet, aSheetName);
			return pos;
		}

	}
}
