/*
 * Keeps a list of cell ranges that can be added, looked up by cell, read by index and dropped once
 * they end before a given row.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class BasicBehavior
	{

		readonly List<TXlsCellRange> LoggingName;

		internal BasicBehavior()
		{
			LoggingName = new List<TXlsCellRange>();
		}


		internal bool BlobSizeHeader(int VisitingUser, int SaveScriptContent, out int SingleAttr)
		{
			// Searching from the newest range means the last added range that holds the cell is
			// the one returned; -1 means no range holds it.
			for (int i = LoggingName.Count - 1; i >= 0; i--)
			{
				TXlsCellRange AenEntry = LoggingName[i];
				if (AenEntry.HasRow(VisitingUser) && AenEntry.HasCol(SaveScriptContent))
				{
					SingleAttr = i;
					return true;
				}
			}

			SingleAttr = -1;
			return false;
		}

		internal bool GetSpans8(int Key, int RetAddr)
		{
			int i;
			return BlobSizeHeader(Key, RetAddr, out i);
		}

		internal void CaptureCookies(int Pwd, int TotalRecord, int GITCommits, int ChangeIDHash)
		{
			// The last two values are taken as exclusive ends and stored minus one, so 10 becomes
			// 9.
			LoggingName.Add(new TXlsCellRange(Pwd, TotalRecord, GITCommits - 1, ChangeIDHash - 1));
		}

		internal void SaveSession(int KOffset)
		{
			// Walking backwards keeps RemoveAt from shifting items that have not been checked yet.
			for (int i = LoggingName.Count - 1; i >= 0; i--)
			{
				if (LoggingName[i].Bottom < KOffset)
					LoggingName.RemoveAt(i);
			}
		}

		internal TXlsCellRange this[int MessageID]
		{
			get { return LoggingName[MessageID]; }
		}

	}
}
