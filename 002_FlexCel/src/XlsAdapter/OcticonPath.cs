/*
 * Keeps table styles both in insertion order and in a case-insensitive dictionary keyed by
 * VisitedFile. Adds, replacements, renames and deletes all update both stores, so index and name
 * lookups agree. A replacement or rename swaps the entry in place, keeping its list position.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class OcticonPath
	{
		internal string ScheduleField;
		internal string CachedElements;

		private readonly List<Model2> Model = new List<Model2>();
		private readonly Dictionary<string, Model2> CachedValues = new Dictionary<string, Model2>(StringComparer.OrdinalIgnoreCase);

		internal void TestTables(Model2 UserInfo)
		{
			Model.Add(UserInfo);
			// The indexer assignment means a duplicate name replaces the dictionary entry while
			// the list gains a second item.
			CachedValues[UserInfo.VisitedFile] = UserInfo;
		}

		internal bool SetChildByRole(string SessionHandle, out Model2 LifetimeEvent)
		{
			return CachedValues.TryGetValue(SessionHandle, out LifetimeEvent);
		}

		internal bool TestPassives(string ResetPalette)
		{
			return CachedValues.ContainsKey(ResetPalette);
		}

		public int Interceptor 
		{ 
			get
			{
				return Model.Count;
			} 
		}

		public Model2 this[int UriElements]
		{
			get
			{
				return Model[UriElements];
			}
		}

		internal TCustomTableStyle ColumnName16(string Shortened, ObjectData CacheEnabled)
		{
			if (!CachedValues.TryGetValue(Shortened, out Model2 temp)) return null;
			return temp.AwaitAwait(CacheEnabled);

		}

		internal TCustomTableStyle CreateCommand(int FieldSelection, ObjectData MonthlyToken)
		{
			return Model[FieldSelection].AwaitAwait(MonthlyToken);
		}

		internal void FieldTests(TCustomTableStyle ChunkNumber, ObjectData IsInternal)
		{
			CheckTableStyleName(ChunkNumber.Name);
			// An existing name is replaced in place by a Model2 built from the custom style. An
			// unknown name is appended.
			if (CachedValues.TryGetValue(ChunkNumber.Name, out Model2 style))
			{
				for (int i = Model.Count - 1; i >= 0; i--)
				{
					if (ReferenceEquals(Model[i], style))
					{
						Model2 ts = Model2.RemoveHandlers(ChunkNumber, IsInternal);
						Model[i] = ts;
                        // The key is removed before it is re-added, because Dictionary's indexer
                        // keeps the old key spelling. Replacing "style1" with "Style1" therefore
                        // stores the new casing.
                        CachedValues.Remove(style.VisitedFile);
                        CachedValues[ts.VisitedFile] = ts;
						return;
					}
				}
			}
			else
			{
				TestTables(Model2.RemoveHandlers(ChunkNumber, IsInternal));
			}
		}

		private static void CheckTableStyleName(string ByExpressions)
		{
			if (string.IsNullOrEmpty(ByExpressions)) FlxMessages.ThrowException(FlxErr.ErrEmptyTableStyleName);
			// Names must be 1 to 255 characters long. An empty name throws ErrEmptyTableStyleName
			// and a 256-character name throws ErrNameTooLong.
			if (ByExpressions.Length > 255) FlxMessages.ThrowException(FlxErr.ErrNameTooLong, 255);
		}

		internal void InsertRequired(string RequestedBy, string CamelCaseText)
		{
			CheckTableStyleName(CamelCaseText);
			if (!CachedValues.TryGetValue(RequestedBy, out Model2 style))
            {
				FlxMessages.ThrowException(FlxErr.ErrTableStyleDoesntExist, RequestedBy);
			}

			// Because the comparison ignores case, renaming "Style1" to "STYLE1" throws
			// ErrTableStyleAlreadyExists.
			if (CachedValues.ContainsKey(CamelCaseText)) FlxMessages.ThrowException(FlxErr.ErrTableStyleAlreadyExists, CamelCaseText);

			for (int i = 0; i < Model.Count; i++)
			{
				if (ReferenceEquals(Model[i], style))
				{
					Model2 ts = style.Passes(CamelCaseText);
					Model[i] = ts;
                    CachedValues.Remove(RequestedBy);
                    CachedValues[CamelCaseText] = ts;
					return;
				}
			}
		}

		internal void RequestWrote(int Attendance)
		{
			// The key is read before RemoveAt, so the dictionary entry for this position can be
			// dropped as well.
			string key = Model[Attendance].VisitedFile;
            CachedValues.Remove(key);
			Model.RemoveAt(Attendance);
		}


		internal void Substitute1(string ConnectTimeout)
		{
			if (!CachedValues.TryGetValue(ConnectTimeout, out Model2 style))
            {
				FlxMessages.ThrowException(FlxErr.ErrTableStyleDoesntExist, ConnectTimeout);
			}
            
            CachedValues.Remove(ConnectTimeout);
			// Searched by reference, so only the object that the name mapped to is removed from
			// the list.
			for (int i = Model.Count - 1; i >= 0; i--)
			{
				if (ReferenceEquals(Model[i], style))
				{
					Model.RemoveAt(i);
					return;
				}
			}
		}

		internal void IsPlural()
		{
            Model.Clear();
            CachedValues.Clear();
		}
	}
}
