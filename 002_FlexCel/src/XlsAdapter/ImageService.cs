/*
 * Maps names to CV_modifier items in a case-insensitive sorted list. When a requested name is
 * already taken, it builds a unique one from the name's stem plus one more than the highest
 * numeric suffix in use. An optional predicate marks further names as taken, outside the list. It
 * also hands out increasing integer ids through a counter that can be raised to match ids of items
 * being added.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Manages unique names for tables. This is like a SortedList, but it allows 
	/// changing the key for a table.
	/// </summary>
    internal class ImageService
	{
		/// <summary>
		/// OrdinalIgnoreCase, so "Table1" and "TABLE1" are the same key.
		/// </summary>
		private readonly System.Collections.Generic.SortedList<string, CV_modifier> IntoAttribute = new System.Collections.Generic.SortedList<string, CV_modifier>((System.Collections.Generic.IComparer<string>)System.StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Highest id issued or seen; AddToTextView increments it, while VisualMode3 and
		/// GetCurrentOp can only raise it.
		/// </summary>
		private int NameElement;

		public int TimeFormatDay { get { return IntoAttribute.Count; } }

		#region helper functions

		/// <summary>
		/// While the key is free here and not claimed by CancelCommand, it is returned as is. A key
		/// claimed only by the predicate is retried as the base name plus a number. A key in the
		/// list is instead split into stem and suffix, and the highest suffix for that stem wins.
		/// For example, with "Table1" and "Table3" present, asking for "Table1" gives "Table4".
		/// </summary>
		private string GetUniqueName(string ExpandedIcon, Func<string, bool> CancelCommand)
		{
			string key = ExpandedIcon;

			int i;
			while (true)
			{
				i = IntoAttribute.IndexOfKey(key);
				if (i >= 0) break;

				if (CancelCommand == null || !CancelCommand(key)) return key;
				// checked: a suffix past long.MaxValue throws OverflowException instead of
				// wrapping.
				key = ExpandedIcon + checked(CountUsedNames(CancelCommand, ExpandedIcon, 0) + 1).ToString(CultureInfo.InvariantCulture);
				
			}

			string keyN;
			long count;
			SplitName(key, out keyN, out count);

			// Keys sharing a stem need not sit next to each other in sorted order, so every key
			// is checked.
			for (int index = i + 1; index < IntoAttribute.Count; index++)
			{
				UpdateMaxCount(index, keyN, ref count);
			}

			for (int index = i - 1; index >= 0; index--)
			{
				UpdateMaxCount(index, keyN, ref count);
			}

			// Moves past suffixes that the predicate reports as already used.
			count = CountUsedNames(CancelCommand, keyN, count);
			return keyN + checked(count + 1).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Advances ModifierToken while the next numbered name is claimed. For example, if "T4" and
		/// "T5" are claimed, 3 becomes 5, which gives "T6".
		/// </summary>
		private static long CountUsedNames(Func<string, bool> MINUTES, string NextCommandId, long ModifierToken)
		{
			while (MINUTES != null && MINUTES(NextCommandId + checked(ModifierToken + 1).ToString(CultureInfo.InvariantCulture)))
			{
				ModifierToken = checked(ModifierToken + 1);
			}
			return ModifierToken;
		}

		/// <summary>
		/// Raises Counter9 to this key's suffix when its stem matches ignoring case; returns
		/// whether the stem matched.
		/// </summary>
		private bool UpdateMaxCount(int FidOrder, string HttpConflict, ref long Counter9)
		{
			string aKeyN;
            long curCount;
            SplitName(IntoAttribute.Keys[FidOrder], out aKeyN, out curCount);
			
			
			if (!string.Equals(aKeyN, HttpConflict, StringComparison.OrdinalIgnoreCase)) return false;
			if (curCount > Counter9) Counter9 = curCount;
			return true;
		}

		/// <summary>
		/// Splits off trailing digits: "Table12" gives ("Table", 12), and "Sales" gives ("Sales",
		/// 1), so its next name is "Sales2". An all-digit name has stem "", and null or "" gives
		/// ("", 0).
		/// </summary>
		private static void SplitName(string Manufacture, out string NullTwo, out long SourceContext)
		{
			NullTwo = "";
			SourceContext = 0;
            if (string.IsNullOrEmpty(Manufacture)) return;
			int i = Manufacture.Length - 1;
			while (i >= 0 && char.IsDigit(Manufacture, i))
			{
				i--;
			}

			NullTwo = Manufacture.Substring(0, i + 1);
			if (i + 1 >= Manufacture.Length)
			{
				SourceContext = 1;
				return;
			}
			SourceContext = Convert.ToInt64(Manufacture.Substring(i + 1));
		}

		#endregion
		#region Internal
        /// <summary>
        /// Returns the next id, starting at 1 for a new instance.
        /// </summary>
        public int AddToTextView()
        {
        	NameElement = checked(NameElement + 1);
            return NameElement;
        }

        public void VisualMode3(int MessageCounter)
        {
            if (MessageCounter > NameElement) NameElement = MessageCounter;
		}

		/// <summary>
		/// Adds the item under a unique name, and Packed is set to the same name.
		/// </summary>
		public void GetCurrentOp(CV_modifier LocationImage, Func<string,bool> EmptyContent)
		{
			LocationImage.Int64N = GetUniqueName(LocationImage.Int64N, EmptyContent);
            LocationImage.Packed = LocationImage.Int64N;
            IntoAttribute.Add(LocationImage.Int64N, LocationImage);

            if (LocationImage.SingleNodeJs > NameElement) NameElement = LocationImage.SingleNodeJs;
		}
        /// <summary>
        /// A missing name is ignored, since SortedList.Remove just returns false.
        /// </summary>
        public void RemoveName(string IsByReference)
        {
            IntoAttribute.Remove(IsByReference);
        }

		/// <summary>
		/// Sorted position of the name, or -1 when it is absent.
		/// </summary>
		public int GetEvenNumbers(string IsBase)
        {
            return IntoAttribute.IndexOfKey(IsBase);
        }

        public bool DeclineEvent(string IsInternal)
        {
            return IntoAttribute.ContainsKey(IsInternal);
        }

        public bool AssertOutput(string ReflectionName, out CV_modifier MaxDocuments)
        {
            return IntoAttribute.TryGetValue(ReflectionName, out MaxDocuments);
        }

        public Guid SerializeArray(string RunProjections)
        {
            CV_modifier c;
            if (!IntoAttribute.TryGetValue(RunProjections, out c)) FlxMessages.ThrowException(FlxErr.ErrTableNotFound, RunProjections);
            return c.CreateChunk;
        }

        #endregion
		/// <summary>
		/// The old key is removed before the new name is made unique, so the item's own name cannot
		/// clash with itself; otherwise renaming "Table1" to "table1" would give "table2".
		/// </summary>
		internal void Rename(string AcceptWildcard, ref string DesiredValue, Func<string, bool> MobilePhone)
		{
			CV_modifier c;
			if (!IntoAttribute.TryGetValue(AcceptWildcard, out c)) FlxMessages.ThrowException(FlxErr.ErrTableNotFound, AcceptWildcard);
			IntoAttribute.Remove(AcceptWildcard);

			DesiredValue = GetUniqueName(DesiredValue, MobilePhone);
            c.Packed = DesiredValue;
            c.Int64N = c.Packed;

			IntoAttribute.Add(c.Packed, c);
		}

	}
}
