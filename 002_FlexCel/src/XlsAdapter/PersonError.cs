/*
 * Holds an ordered list of DatabaseHelper records and a cursor into that list. Example appends
 * records whose RequestHandler is a running total of CommitTimeout values, and each record after
 * the first also counts the PortStart length. InsertExamples advances the cursor. UnboundType,
 * VisualLines and EraseSelection read the current or next record and throw an internal error when
 * the cursor falls outside the list.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class PersonError
	{
		protected List<DatabaseHelper> FieldInits;
		private int OnCompleted;
		#region Variables
		private long LazyColumns;
		#endregion

		#region Constants
		private readonly byte[] PortStart;
		private readonly byte[] CntThreads;
		#endregion

		#region Constructors
		internal PersonError(long IntendedFiles, byte[] FontSize)
		{
			FieldInits = new List<DatabaseHelper>();
            LazyColumns = IntendedFiles;
			OnCompleted = 0;
			PortStart = FontSize;
			CntThreads = new byte[PortStart.Length];
			Array.Copy(PortStart, 0, CntThreads, 0, CntThreads.Length);
			// The copy differs from PortStart only at index 12, and only when the array is long
			// enough. Shorter arrays are copied unchanged.
			if (CntThreads.Length > 12) CntThreads[12] = 6;
		}
		#endregion

		internal void AtHourOfDay(DatabaseHelper DataTypeOfObject)
		{
			FieldInits.Add(DataTypeOfObject);
		}

		internal void WriteModuleTo(int Contacts, DatabaseHelper Conversation)
		{
			FieldInits.Insert(Contacts,Conversation);
		}

		protected void EndSession(DatabaseHelper NotEqual, int InnerException)
		{
			FieldInits[InnerException] = NotEqual;
		}

		#region Properties
		internal DatabaseHelper this[int NamespaceCount]
		{
			get
			{
				return FieldInits[NamespaceCount];
			}
			set
			{
				EndSession(value, NamespaceCount);
			}
		}

		internal int BucketColumn
		{
			get
			{
				return FieldInits.Count;
			}
		}

		internal void Example(int SubProp, int SkipPhrases)
		{
			DatabaseHelper ChildAtt = new DatabaseHelper();
			ChildAtt.UselessOption1 = SubProp;
			ChildAtt.CommitTimeout = SkipPhrases;
			if (BucketColumn > 0) ChildAtt.CommitTimeout += PortStart.Length;
			ChildAtt.RequestHandler = ChildAtt.CommitTimeout;
			// With a 5-byte PortStart, a first call with SkipPhrases 10 gives CommitTimeout 10 and
			// RequestHandler 10. A second call with 3 gives CommitTimeout 8 and RequestHandler 18.
			if (BucketColumn > 0) ChildAtt.RequestHandler += this[BucketColumn - 1].RequestHandler;
			AtHourOfDay(ChildAtt);
		}

		internal long UnboundType()
		{
			if (OnCompleted >= BucketColumn || OnCompleted < 0)
				XlsMessages.ThrowException(XlsErr.ErrInternal);

			// Adds the LazyColumns base and 4 per cursor step. With the cursor at 1,
			// RequestHandler 18 and LazyColumns 100, the result is 122.
			return this[OnCompleted].RequestHandler + LazyColumns + 4 * OnCompleted;
		}

		internal void TestMerge(int TotalSize)
		{
			LazyColumns += TotalSize;
		}

		internal int VisualLines
		{
			get
			{
				if (OnCompleted >= BucketColumn || OnCompleted < 0)
					XlsMessages.ThrowException(XlsErr.ErrInternal);

				return this[OnCompleted].UselessOption1;
			}
		}

		internal int EraseSelection
		{
			get
			{
				// Needs a record after the current one, so this throws when the cursor is on the
				// last record.
				if (OnCompleted + 1 >= BucketColumn || OnCompleted + 1 < 0)
					XlsMessages.ThrowException(XlsErr.ErrInternal);

				return this[OnCompleted + 1].CommitTimeout;
			}
		}

		internal void InsertExamples()
		{
			OnCompleted++;
		}

		internal int GetRules()
		{
			return PortStart.Length;
		}

		internal byte[] AppInfo
		{
			get
			{
				// Only the record at cursor 0 gets the unmodified bytes; every later record gets
				// the copy.
				if (OnCompleted == 0) return PortStart;
				return CntThreads;
			}
		}
		#endregion
	}
}
