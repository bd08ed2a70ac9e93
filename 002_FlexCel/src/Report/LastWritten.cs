/*
 * Keeps Point2D entries, each holding a data adapter, a culture and a flag, in a dictionary keyed
 * by name with case ignored. Forward4 adds or replaces an entry, the indexer looks one up, and
 * enumeration yields only the names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace FlexCel.Report
{
	internal class Point2D
	{
		internal IDbDataAdapter Navigators;
		internal CultureInfo AutoSelect;
		internal bool PrevInAEL;

		internal Point2D(IDbDataAdapter adapter, CultureInfo culture, bool flag)
		{
			Navigators = adapter;
			AutoSelect = culture;
			PrevInAEL = flag;
		}
	}

	/// <summary>
	/// A case-insensitive list of named Point2D entries.
	/// </summary>
	internal class LastWritten: IEnumerable<string>, IEnumerable
	{
		private Dictionary<string, Point2D> Entries;

		internal LastWritten()
		{
			Entries = new Dictionary<string, Point2D>(StringComparer.OrdinalIgnoreCase);
		}

		internal void EvenMinuteDate()
		{
			Entries.Clear();
		}

		internal void Forward4(string name, Point2D value)
		{
			// Assigning through the indexer replaces an entry whose name differs only in case,
			// instead of throwing as Add would.
			Entries[name] = value;
		}

		internal Point2D this[string name]
		{
			get
			{
				Point2D Result = null;
				// A missing name gives null rather than an exception, so callers must check for
				// null.
				if (Entries.TryGetValue(name, out Result)) return Result;
				return null;
			}
		}

		internal int Conferences
		{
			get
			{
				return Entries.Count;
			}
		}

		IEnumerator<string> IEnumerable<string>.GetEnumerator()
		{
			return Entries.Keys.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Entries.Keys.GetEnumerator();
		}
	}
}
