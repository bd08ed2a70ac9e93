/*
 * Three helpers for spreadsheet reading and writing. ObjectParser is a bundle of settings:
 * OutputNode makes a shallow copy, adapting its two formatters and three index fields through a
 * TConditionalFormatList, and the other methods pass calls on to whichever formatters are set.
 * RatioOps keeps EventCall entries in a case-insensitive sorted list keyed by name, makes names
 * unique by adding a number, and holds a counter that only grows. DtoChildObject adds offsets with
 * range checks and copies bytes that may run across a chain of record buffers.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591 // Missing XML comment warning.

namespace FlexCel.XlsAdapter
{
#region ObjectParser
	internal class ObjectParser
	{
		internal string InString;
		internal string MaximumEx;
		internal int GlobalMembers;
		internal string MethodFilter;
		internal string ObjectList;
		internal AttributeValue Newarr;
		internal string HexInteger;
		internal string SomeProp;
		internal FormatterBase AllFiles;
		internal FormatterBase PagesUsed;
		internal FloodTool Outputs;
		internal BsonObject ChecksumSize;

		internal int StringSize = -1;
		internal int IfPossible = -1;
		internal int Adjustment = -1;
		internal int ImportedTypes = -1;
		
		public ObjectParser OutputNode(TConditionalFormatList IsObjectId, int RatingsCount, int OptionalList, TXlsCellRange PreviewLink, bool IsProcessed)
		{
			// MemberwiseClone is shallow, so any reference field not reassigned below is still
			// shared with this instance.
			var vol = (ObjectParser)this.MemberwiseClone();

			// With no qualifier, the formatters are cleared on the copy, so it does not hold the
			// shared ones.
			if (IsObjectId == null)
			{
				vol.AllFiles = null;
				vol.PagesUsed = null;
			}
			else
			{
				// RaiseError gets the same arguments for both formatters, so both copies are
				// adapted the same way.
				if (AllFiles != null) vol.AllFiles = AllFiles.RaiseError(IsObjectId, RatingsCount, OptionalList, PreviewLink);
				if (PagesUsed != null) vol.PagesUsed = PagesUsed.RaiseError(IsObjectId, RatingsCount, OptionalList, PreviewLink);
			}

			vol.Outputs = FloodTool.GetXmlRoot(Outputs);
			if (ChecksumSize != null) vol.ChecksumSize = ChecksumSize.ForOutput();

			// With no qualifier, the copy keeps the original values.
			if (IsObjectId != null)
			{
				// Adjustment is not passed through TagType and keeps its copied value.
				vol.StringSize = IsObjectId.TagType(StringSize);
				vol.IfPossible = IsObjectId.TagType(IfPossible);
				vol.ImportedTypes = IsObjectId.TagType(ImportedTypes);
			}

			return vol;
		}
		/// <summary>
		/// Each formatter that is set gets the same EndOfWord call; null formatters are skipped.
		/// </summary>
		public void HandleSubCount(TConditionalFormatList MailAddress)
		{
			if (AllFiles != null) AllFiles.EndOfWord(MailAddress);
			if (PagesUsed != null) PagesUsed.EndOfWord(MailAddress);
		}
		
		public void SetClusterDns(TXlsCellRange Int32Property, int IsMissing, int RChevronToken, TConditionalFormatList ResponseUri)
		{
		}
		
		public void WriteLiteral(UnixUtils IsResuming)
		{
			if (AllFiles != null) AllFiles.Substitute8(IsResuming);
			if (PagesUsed != null) PagesUsed.Substitute8(IsResuming);
		}
	}
#endregion

#region RatioOps
	/// <summary>
	/// Entry names are unique regardless of case. Inited only grows and gives the next numeric id.
	/// </summary>
	internal class RatioOps
	{
		private int Inited = 0;

		private readonly SortedList<string, EventCall> InMeasure = new SortedList<string, EventCall>(StringComparer.OrdinalIgnoreCase);
		public int Departures { get { return InMeasure.Count; } }

		/// <summary>
		/// Returns CurrentChar unchanged when it is not in the list and SmtpUserName is null or
		/// rejects it. Otherwise it adds one more than the highest number in use for that base. For
		/// example, with "Table1" and "Table2" listed, "Table1" gives base "Table" and the highest
		/// number is 2; if SmtpUserName rejects "Table3", the result is "Table3".
		/// </summary>
		private string ConvertCharset(string CurrentChar, Func<string, bool> SmtpUserName)
		{
			string SafeName = CurrentChar;

			int i;
			while ((i = InMeasure.IndexOfKey(SafeName)) < 0)
			{
				if (SmtpUserName == null || !SmtpUserName(SafeName)) return SafeName;			//Name is not found. Exit.
				// A name that is free here but taken outside gets the first free number, and the
				// loop checks that candidate against the list again.
				SafeName = CurrentChar + (TryConnect(SmtpUserName, CurrentChar, 0L) + 1L).ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			
			string SaveName;
			long PreviousNumber;
			GetBaseAddress(SafeName, out SaveName, out PreviousNumber);

			// Names sharing a base need not sit next to the found key, as names of another base
			// can sort between them. Scan every key, collecting the highest number in use.
			for (int j = i + 1; j < InMeasure.Count; j++)
			{
				EditableRoot(j, SaveName, ref PreviousNumber);
			}
			for (int j = i - 1; j >= 0; j--)
			{
				EditableRoot(j, SaveName, ref PreviousNumber);
			}

			// Skips numbers that SmtpUserName reports as taken outside the list.
			PreviousNumber = TryConnect(SmtpUserName, SaveName, PreviousNumber);

			return SaveName + (PreviousNumber + 1L).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Raises Overview while base plus (Overview+1) is reported as taken. It returns the last
		/// number in use, not the free one.
		/// </summary>
		private static long TryConnect(Func<string, bool> ConceptId, string TotalTime, long Overview)
		{
			while(ConceptId != null && ConceptId(TotalTime + (Overview + 1L).ToString(System.Globalization.CultureInfo.InvariantCulture))) Overview++;
			return Overview;
		}

		/// <summary>
		/// Raises OPIdentifier only for keys with the same base, ignoring case. The scans in
		/// ConvertCharset ignore the return value, so they visit every key.
		/// </summary>
		private bool EditableRoot(int GroupKeyword, string CanPage, ref long OPIdentifier)
		{
			string ModifyCore;
			long ConvertValue;
			GetBaseAddress(InMeasure.Keys[GroupKeyword], out ModifyCore, out ConvertValue);
			if (!string.Equals(ModifyCore, CanPage, StringComparison.OrdinalIgnoreCase)) return false;		//base address is diferent. Stop.
			if (ConvertValue > OPIdentifier)OPIdentifier = ConvertValue;
			return true;
		}

		/// <summary>
		/// Splits off trailing digits. "Table12" gives "Table" and 12. A name without trailing
		/// digits counts as 1, so "Table" gives "Table" and 1. Null or empty gives "" and 0.
		/// </summary>
		private static void GetBaseAddress(string ForToken, out string JobStoreClass, out long XapFile)
		{
			JobStoreClass = "";
			XapFile = 0;

			if (string.IsNullOrEmpty(ForToken)) return;

			int m;
			for (m = ForToken.Length - 1; m >= 0 && char.IsDigit(ForToken, m); m--);

			JobStoreClass = ForToken.Substring(0, m + 1);
			if (m + 1 >= ForToken.Length)
			{
				XapFile = 1;
			}
			else
			{
				XapFile = System.Convert.ToInt64(ForToken.Substring(m + 1));
			}
		}
		/// <summary>
		/// Pre-increments, so the first id is 1.
		/// </summary>
		public int TestIntCtor()
		{
			Inited++;
			return Inited;
		}
		public void GetLineNumber(int SubFlowMode)
		{
			if (SubFlowMode > Inited) Inited = SubFlowMode;
		}

		/// <summary>
		/// Renames the entry to a unique name first, so Add does not hit an existing key. The
		/// counter then moves up to the entry's id.
		/// </summary>
		public void CalculateJDate(EventCall ResultPaths, Func<string, bool> PreviousLine)
		{
			ResultPaths.AtomServiceDoc = ConvertCharset(ResultPaths.AtomServiceDoc, PreviousLine);
			ResultPaths.Markers = ResultPaths.AtomServiceDoc;
			InMeasure.Add(ResultPaths.AtomServiceDoc, ResultPaths);
			if (ResultPaths.AuthDeny403 > Inited) Inited = ResultPaths.AuthDeny403;
		}
		public void CloneAndSet(string UseDBLocks)
		{
			InMeasure.Remove(UseDBLocks);
			
		}
		public int AddPropertyKey(string Navigate)
		{
			return InMeasure.IndexOfKey(Navigate);
		}

		public bool TestBookmark(string ClassOrder)
		{
			return InMeasure.ContainsKey(ClassOrder);
		}
		public bool SwitchMode2(string PixelGrid, out EventCall RegistrantName)
		{
			return InMeasure.TryGetValue(PixelGrid, out RegistrantName);
		}
		
		public Guid ToHtml(string InvalidScheme)
		{
			EventCall fv;
			if (!InMeasure.TryGetValue(InvalidScheme, out fv))
			{
				FlxMessages.ThrowException(FlxErr.ErrTableNotFound, InvalidScheme);
			}
			return fv.ArithmeticMask;
		}

		/// <summary>
		/// The old key is removed before the unique name is picked, so renaming an entry to its own
		/// name keeps that name.
		/// </summary>
		internal void BindSelect(string TextVersion, ref string ViewBag, Func<string, bool> UnknownSender)
		{
			EventCall fv;
			if (!InMeasure.TryGetValue(TextVersion, out fv))
			{
				FlxMessages.ThrowException(FlxErr.ErrTableNotFound, TextVersion);
			}
			InMeasure.Remove(TextVersion);
			ViewBag = ConvertCharset(ViewBag, UnknownSender);
			fv.Markers = ViewBag;
			fv.AtomServiceDoc = fv.Markers;
			InMeasure.Add(fv.Markers, fv);
		}
	}
#endregion

#region DtoChildObject
	internal static class DtoChildObject
	{
		internal static void IndentLines(byte[] NewRangeStop, int HistorySize, int Hierarchical, int BestPhoto, XlsErr SpecialVersion)
		{
			// Adds Hierarchical to the value at HistorySize, then stores it as ushort. With a
			// value of 5, a delta of -6 and a maximum of 255, the result is -1. The error then
			// reports 0 and 256, since both bounds are given one-based.
			int RecordLen = NewRangeStop.ApplyWith(HistorySize) + Hierarchical;
			if (RecordLen < 0 || RecordLen > BestPhoto) XlsMessages.ThrowException(SpecialVersion, RecordLen + 1, BestPhoto + 1);

			NewRangeStop.OnLeaveScript(HistorySize, (ushort)RecordLen);
		}

		internal static void VisitField(ref int Referrer, int LogDate, int HasLayoutInfo, XlsErr Chrome)
		{
			// Sums in long so an int overflow cannot wrap past the range check.
			long num = Referrer + LogDate;
			if (num < 0L || num > HasLayoutInfo) XlsMessages.ThrowException(Chrome, num + 1L, HasLayoutInfo + 1);
			Referrer = (int)num;
		}

		/// <summary>
		/// Copies AcceptTypes bytes, starting at NumberOne in InnerContent, to ShowMinButton at
		/// RatingCount. When a buffer runs out, it moves on to DefaultBlendOp, or else to the next
		/// record from Counter7, which must have the same SnapshotHeader. For example, with 10
		/// bytes, position 7 and 5 wanted, it copies 3 bytes, then 2 more from the next buffer.
		/// Passing a null ShowMinButton just skips the bytes.
		/// </summary>
		internal static void GetBookmark(ref InPlaceControl InnerContent, ref int NumberOne, byte[] ShowMinButton, int RatingCount, int AcceptTypes, LayoutParser Counter7)
		{
			int cOffset = RatingCount;
			int	remainingInMemRecord = 0;

			do //Oversized recs will only have one record in memory.
			{
				remainingInMemRecord = InnerContent.SourceIds - NumberOne;
				if (remainingInMemRecord < 0) XlsMessages.ThrowException(XlsErr.ErrReadingRecord);

				if (remainingInMemRecord == 0 && AcceptTypes > 0)
				{
					NumberOne = 0;
					int OldRecordType = InnerContent.SnapshotHeader;
					InnerContent = InnerContent.DefaultBlendOp;
					if (InnerContent == null && Counter7 != null)
					{
						InnerContent = Counter7.ValidateLogOn();
						if (InnerContent == null || OldRecordType != InnerContent.SnapshotHeader) XlsMessages.ThrowException(XlsErr.ErrReadingRecord);
						// For this record type, reading in the new buffer starts at offset 14
						// instead of 0.
						if (InnerContent.SnapshotHeader == 2150) NumberOne = 14;
					}
					if (InnerContent == null) XlsMessages.ThrowException(XlsErr.ErrReadingRecord);
				}

				remainingInMemRecord = InnerContent.SourceIds - NumberOne;
				int curCount = Math.Min(AcceptTypes, remainingInMemRecord);
				if (ShowMinButton != null) Array.Copy(InnerContent.IsWarnEnabled, NumberOne, ShowMinButton, cOffset, curCount);

				NumberOne += curCount;
				cOffset += curCount;
				AcceptTypes -= curCount;

			} while (AcceptTypes > 0);

		}

		/// <summary>
		/// Fills the whole array from offset 0. With no LayoutParser, only DefaultBlendOp links can
		/// be followed.
		/// </summary>
		internal static void ClassInit(ref InPlaceControl SpaceAsPlus, ref int OnlyInC, byte[] LogOnProvider)
		{
			GetBookmark(ref SpaceAsPlus, ref OnlyInC, LogOnProvider, 0, LogOnProvider.Length, null);			
		}
	}
#endregion
}
