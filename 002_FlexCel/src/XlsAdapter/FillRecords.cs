/*
 * Defines small record classes built on CustomNonce and WebApiConfig, a factory that picks a class
 * from the byte at offset 12 of raw data, an area type, and a list of TypeRankPair entries. The
 * record classes differ mainly in the fixed id and the two-byte zeroed payload that their
 * parameterless constructors pass to the base. The area holds two row bounds and two column
 * bounds, reads and writes them as four two-byte fields, and answers containment and overlap
 * questions. The list loads entries from a count-prefixed run of six-byte items and writes them
 * back in chunks of at most 1370 entries; TestAsString gives the matching byte size.
 */
using System;
using System.Collections;
using FlexCel.Core;
using System.Security.Cryptography;
using System.Collections.Generic;
using ArrayList = System.Collections.ArrayList;
using FlexCel.Render;
using Nullable = CoreXml.Nullable;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The parameterless constructor passes id 18 and a zeroed two-byte payload to CustomNonce. The
	/// bool overload runs it first and then sets WithException, and the three-argument overload
	/// hands values it was given straight to the base.
	/// </summary>
	internal class ThingDto: CustomNonce
	{
		internal ThingDto(bool IsCollapsed): this()
		{
			WithException = IsCollapsed;
		}

		internal ThingDto():
			base(18,  new byte[2], null)
		{
		}

		internal ThingDto(int MethodInfos, byte[] MoreOptions, AuthModule BlogDate):
			base(MethodInfos, MoreOptions, BlogDate)
		{
		}
	}

	/// <summary>
	/// Built the same way as ThingDto, with id 25.
	/// </summary>
	internal class Reservation: CustomNonce
	{
		internal Reservation(bool IsBound): this()
		{
			WithException = IsBound;
		}

		internal Reservation():
			base(25,  new byte[2], null)
		{
		}

		internal Reservation(int LoadedSchemas, byte[] ProgressColour, AuthModule TokenIssuer):
			base(LoadedSchemas, ProgressColour, TokenIssuer)
		{
		}
	}

	/// <summary>
	/// Keeps four fields beside the base payload, and BuildList sets them on the copy that the base
	/// produces. The integer passed to IsInPartial at position 0 is what AsDouble looks at through
	/// NodeEnd(0).
	/// </summary>
	internal class SampleWcf: WebApiConfig
	{
		internal string DetermineMode;
		internal string ReadSide;
		internal string InjectNodes;
		internal int RequestCodec;

		internal SampleWcf():
			base(0x13, new byte[2], null)
		{
		}

		internal SampleWcf(int IsCharSetAuto): 
			this()
		{
			IsInPartial(0, IsCharSetAuto);
		}

		internal SampleWcf(string KeyVals, string BuildLogger, string FinalValue, int SomeCoolValues): this()
		{
			DetermineMode = KeyVals;
			ReadSide = BuildLogger;
			InjectNodes = FinalValue;
			RequestCodec = SomeCoolValues;
		}

		internal SampleWcf(int IsObsolete, byte[] OAuthChannel, AuthModule Easting):
			base(IsObsolete, OAuthChannel, Easting)
		{
		}

		/// <summary>
		/// Clears all four fields first. A null or empty name then stores 0, and AddNamedItem is
		/// not called for it; any other name stores whatever ImportsClause.AddNamedItem returns.
		/// </summary>
		internal void SomeCoolValue(string ServiceBus)
		{
			DetermineMode = null;
			ReadSide = null;
			InjectNodes = null;
			RequestCodec = 0;
			
			if (ServiceBus == null || ServiceBus.Length == 0) IsInPartial(0, 0);
			else IsInPartial(0, ImportsClause.AddNamedItem(ServiceBus));
		}

		internal int AppendTo()
		{
			return NodeEnd(0);
		}

		internal bool AsDouble
		{
			get
			{
				// Any nonzero NodeEnd(0) counts, negative values included.
				return NodeEnd(0) != 0;
			}
		}

		internal bool Int32Property
		{
			get
			{
				return !(string.IsNullOrEmpty(ReadSide));
			}
		}

		internal bool UserStateId
		{
			get
			{
				// True when either the number at position 0 is nonzero or ReadSide holds text;
				// DetermineMode, InjectNodes and RequestCodec play no part.
				return (AsDouble || Int32Property);
			}
		}

		protected override LogOnModel BuildList(CoreTick IsBsonSymbol)
		{
			// The cast assumes the base copy keeps the runtime type SampleWcf; if it does not,
			// InvalidCastException is thrown.
			SampleWcf StartOffset = (SampleWcf)base.BuildList(IsBsonSymbol);
			StartOffset.DetermineMode = DetermineMode;
			StartOffset.ReadSide = ReadSide;
			StartOffset.InjectNodes = InjectNodes;
			StartOffset.RequestCodec = RequestCodec;
			return StartOffset;
		}

	}

	internal class VenueSearch: WebApiConfig
	{
		protected VenueSearch(int NumberToReturn, byte[] SpaRoom2, AuthModule Squirrel):
			base(NumberToReturn, SpaRoom2, Squirrel)
		{
		}

		/// <summary>
		/// Arrays shorter than 14 bytes are never inspected, so index 12 is only read when it
		/// exists. Only TypeofObject yields Refund; every other value, listed or not, yields
		/// VenueSearch. Example: a 20-byte array whose byte 12 equals TypeofObject produces a
		/// Refund.
		/// </summary>
		internal static LogOnModel AddLeft(int IsRunningDebug, byte[] IsReuseSlot, AuthModule ValueIndex)
		{
			if (IsReuseSlot.Length < 14) return new VenueSearch(IsRunningDebug, IsReuseSlot, ValueIndex);

			switch ((InkSketchData)IsReuseSlot[12])
			{
				case InkSketchData.TypeofObject:
					return new Refund(IsRunningDebug, IsReuseSlot, ValueIndex);

				case InkSketchData.LocalVars:
					return new VenueSearch(IsRunningDebug, IsReuseSlot, ValueIndex);

				case InkSketchData.ContactsGrid:
					return new VenueSearch(IsRunningDebug, IsReuseSlot, ValueIndex);

                case InkSketchData.ScanInterval:
 					return new VenueSearch(IsRunningDebug, IsReuseSlot, ValueIndex);
            }
			return new VenueSearch(IsRunningDebug, IsReuseSlot, ValueIndex);

		}

	}

	internal class Intents: CustomNonce
	{
		internal Intents(bool ReportedError): this()
		{
			WithException = ReportedError;
		}

		internal Intents():
			base(0x1AF, new byte[2], null)
		{
		}

		internal Intents(int ExtraElements, byte[] IfMatchETag, AuthModule MsDateLocal):
			base(ExtraElements, IfMatchETag, MsDateLocal)
		{
		}
	}

	#region Area
	/// <summary>
	/// Represents an area in a BIFF8 file.
	/// </summary>
	internal class  ProcessOutput
	{
		/// <summary>
		/// Inclusive bounds in stored order: OldGossip first row, CreatedMocks last row, HasNull
		/// first column, ConfigItems last column.
		/// </summary>
		internal int OldGossip;
		internal int CreatedMocks;
		internal int HasNull;
		internal int ConfigItems;
		internal bool RedLevels;

		internal ProcessOutput()
		{
		}

		/// <summary>
		/// Arguments come in top, left, bottom, right order, which differs from the field and byte
		/// order; GetRowType relies on this.
		/// </summary>
		internal ProcessOutput(int AttemptedValue, int Streamable, int ControlWorkQ, int ShouldBeMapped)
		{
			OldGossip= AttemptedValue;
			HasNull = Streamable;
			CreatedMocks = ControlWorkQ;
			ConfigItems = ShouldBeMapped;
		}

		internal static int StatusBarText
		{
			get
			{
				return 8; //Firstrow, lastrow, firstcol, lastcol, 2 bype each
			}
		}

		internal void FullLine(byte[] FindAppData, bool ShowError)
		{
			OldGossip = FlexCel.Core.Preferences.CreateField(FindAppData, 0);
			CreatedMocks = FlexCel.Core.Preferences.CreateField(FindAppData, 2);
			HasNull = FlexCel.Core.Preferences.CreateField(FindAppData, 4);
			ConfigItems = FlexCel.Core.Preferences.CreateField(FindAppData, 6);

			// With ShowError, the last row goes through ObjChain3.CoreCharList1 only if the first
			// row is below 65535. Likewise, the last column goes through ObjChain3.WithFallback
			// only if the first column is below 255.
			if (ShowError)
			{
				if (OldGossip < 65535) CreatedMocks = ObjChain3.CoreCharList1(CreatedMocks);
				if (HasNull < 255) ConfigItems = ObjChain3.WithFallback(ConfigItems);
			}
		}

		internal byte[] LevelTest(bool AssemblyId)
		{
			// Allocates a new eight-byte array on each call and fills it from offset 0.
			byte[] SpecType = new byte[StatusBarText];
			FetchHostKey(AssemblyId, SpecType, 0);
			return SpecType;
		}

		/// <summary>
		/// Writes the bounds at ImageSource, +2, +4 and +6, so IsGetter needs eight bytes from
		/// ImageSource. Clamping works on local copies, so the fields themselves never change here.
		/// </summary>
		public void FetchHostKey(bool FlushCount, byte[] IsGetter, int ImageSource)
		{
			int NewTop = OldGossip;
			int NewBottom = CreatedMocks;
			int NewLeft = HasNull;
			int NewRight = ConfigItems;

			// With FlushCount, rows above 65535 and columns above 255 are cut down; for example, a
			// last row of 70000 is written as 65535. Without it, values go out as they are.
			if (FlushCount)
			{
				if (NewTop > 65535) NewTop = 65535;
				if (NewBottom > 65535) NewBottom = 65535;
				if (NewLeft > 255) NewLeft = 255;
				if (NewRight > 255) NewRight = 255;
			}

			// After clamping, row values are passed to ObjChain3.Test2x2x2 and column values to
			// ObjChain3.AndOperator before any byte is written.
			ObjChain3.Test2x2x2(NewTop);
			ObjChain3.Test2x2x2(NewBottom);
			ObjChain3.AndOperator(NewLeft);
			ObjChain3.AndOperator(NewRight);

			FlexCel.Core.Preferences.InsertAt(IsGetter, ImageSource, NewTop);
			FlexCel.Core.Preferences.InsertAt(IsGetter, 2 + ImageSource, NewBottom);
			FlexCel.Core.Preferences.InsertAt(IsGetter, 4 + ImageSource, NewLeft);
			FlexCel.Core.Preferences.InsertAt(IsGetter, 6 + ImageSource, NewRight);
		}


		internal bool NotLike
		{
			get
			{
				// True when the start is at or past the end on both axes. For example, rows 5..5
				// and columns 3..3 qualify, so a single cell counts as well as an inverted area.
				return OldGossip >= CreatedMocks && HasNull >= ConfigItems;
			}
		}

		public virtual object FindPreferred()
		{
			// MemberwiseClone gives a shallow copy; since every field is a value type, the copy is
			// independent.
			return MemberwiseClone();
		}

		internal FlexCel.Core.TXlsCellRange GetTemplate(bool UserQuestion)
		{
			// With UserQuestion, every bound moves up by one, so OldGossip 0 becomes Top 1.
			// GetRowType with RegexValidator undoes this shift.
			if (UserQuestion) return new FlexCel.Core.TXlsCellRange(OldGossip + 1, HasNull + 1, CreatedMocks + 1, ConfigItems + 1);
			else return new FlexCel.Core.TXlsCellRange(OldGossip, HasNull, CreatedMocks, ConfigItems);
		}

		internal static ProcessOutput GetRowType(FlexCel.Core.TXlsCellRange HasFile, bool RegexValidator)
		{
			int r = RegexValidator ? -1 : 0;
			return new ProcessOutput(HasFile.Top + r, HasFile.Left + r, HasFile.Bottom + r, HasFile.Right + r);
		}

		internal bool TrueAndFalse(int ForwardMessage, int Assets)
		{
			// Inclusive test, so a cell on any edge counts as inside.
			if(ForwardMessage < OldGossip || ForwardMessage > CreatedMocks || Assets < HasNull || Assets > ConfigItems) return false;
			return true;
		}

		internal bool TestEq1(ProcessOutput HasNamed)
		{
			// Overlap on inclusive bounds, so areas sharing only an edge row or column still
			// count. Returns false only when HasNamed lies wholly above, below, left or right of
			// this area.
			if(HasNamed.OldGossip > CreatedMocks || HasNamed.CreatedMocks < OldGossip || HasNamed.HasNull > ConfigItems || HasNamed.ConfigItems < HasNull) return false;
			return true;
		}

		internal bool SetElementName(int HasElements, int RequestOptions, int FileChunks, int IsSparse)
		{
			// Same overlap test, with the other area given as top, left, bottom, right.
			if (HasElements > CreatedMocks || FileChunks < OldGossip || RequestOptions > ConfigItems || IsSparse < HasNull) return false;
			return true;
		}

		internal bool TestReverse(int IsImport, int SelectionPath, int FormId, int CellEditor)
		{
			// True only when this area lies wholly inside the given top, left, bottom, right; for
			// example, rows 2..4 lie inside 1..5.
			if (CreatedMocks > FormId || OldGossip < IsImport || ConfigItems > CellEditor || HasNull < SelectionPath) return false;
			return true;
		}

		internal bool Upsert(int AverageColor, int Restarted, int StartingFrom, int IntValues, bool InnerSteps)
		{
			// InnerSteps picks the containment test in TestReverse; otherwise the overlap test in
			// SetElementName runs.
			if (InnerSteps) return TestReverse(AverageColor, Restarted, StartingFrom, IntValues); else return SetElementName(AverageColor, Restarted, StartingFrom, IntValues);
		}

	}
	#endregion


	#region Helper classes
	/// <summary>
	/// Positions in the list matter, because BitwiseXor returns the index of the added entry and
	/// the indexer reads entries back by that index.
	/// </summary>
	internal class ModifierEntity
	{
		protected List<TypeRankPair> AmbiguousMatch;

		internal ModifierEntity()
		{
			AmbiguousMatch = new List<TypeRankPair>();
		}

		internal int BitwiseXor(TypeRankPair PreviousUrl)
		{
			AmbiguousMatch.Add(PreviousUrl);
			return AmbiguousMatch.Count - 1;
		}

		internal void CompleteItem(int Unread, TypeRankPair PrimaryMail)
		{
			// Insert shifts every later entry, so indexes handed out earlier by BitwiseXor at or
			// after Unread move up by one.
			AmbiguousMatch.Insert(Unread, PrimaryMail);
		}

		internal TypeRankPair this[int ReflectionName]
		{
			get
			{
				return AmbiguousMatch[ReflectionName];
			}
			set
			{
				AmbiguousMatch[ReflectionName] = value;
			}
		}

		internal int IsInDesignTime
		{
			get
			{
				return AmbiguousMatch.Count;
			}
		}

		internal void WriteCss(SelectMany LogDate)
		{
			// The first two bytes of the record hold the entry count, so reading starts at offset
			// 2. Each entry is then three two-byte values, six bytes in all.
			int ApplicationSettings = FlexCel.Core.Preferences.CreateField(LogDate.LogRecord, 0);
			int i = 2;
			WebApiConfig ContentType = LogDate;
			byte[] b1 = new byte[2];
			byte[] b2 = new byte[2];
			byte[] b3 = new byte[2];

			for (int k = 0; k < ApplicationSettings; k++)
			{
				// ContentType and i are passed by ref, so any change ToAssembly makes to the
				// current record or offset carries over into the next read.
				DateTimeEx.ToAssembly(ref ContentType, ref i, b1);
				DateTimeEx.ToAssembly(ref ContentType, ref i, b2);
				DateTimeEx.ToAssembly(ref ContentType, ref i, b3);

				// BitConverter reads the bytes in the machine's byte order.
				BitwiseXor(new TypeRankPair(BitConverter.ToUInt16(b1, 0), BitConverter.ToUInt16(b2, 0), BitConverter.ToUInt16(b3, 0)));
			}
		}

		internal void WhatNext(MongoUtils SourceFiles, CV_PMFR32_NVMA IsTypeBuilder)
        {
			// An empty list writes nothing at all, not even a count.
			if (IsInDesignTime == 0) return;
			// Splits 6*count bytes into chunks of at most 8220 bytes, which is 1370 entries; k is
			// the index of the last chunk. Example: 1371 entries give k = 8225/8220 = 1, so one
			// full chunk plus a chunk with (8225 % 8220 + 1)/6 = 1 entry. 1370 entries give k = 0
			// and n = 1370.
			for (int k = (6*IsInDesignTime - 1)/8220, r = 0; r <= k; r++)
			{
				int n = 0;
				if (r < k) n = 8220/6;
				else
				{
					n = ((6*IsInDesignTime - 1)%8220 + 1)/6;
				}

				int rec = n*6;
				// Later chunks use 60. The first chunk uses 23 and adds two bytes for the count
				// written right after its header.
				int pt = 60;
				if (r == 0) 
				{
					pt = 23;
					rec += 2;
				}
				SourceFiles.Diamond((ushort)pt, (ushort)rec);
				if (r == 0) 
					SourceFiles.Extract((ushort)IsInDesignTime);

				// Entries for chunk r start at index r*1370.
				for (int i = r*8220/6; i < r*8220/6 + n; i++) AmbiguousMatch[i].UnicodeTest(SourceFiles, IsTypeBuilder);
			}
		}

		internal long TestAsString()
		{
			if (IsInDesignTime == 0) return 0;
			// Must stay in step with WhatNext: 2 bytes for the count, 4 per chunk, and 6 per
			// entry. Example: 1371 entries give 2 + 2*4 + 8226 = 8236.
			return (long)(2 + ((6*IsInDesignTime - 1)/8220 + 1) * 4 + 6*IsInDesignTime);
		}

		/// <summary>
		/// Only entries whose OldTextLength is a valid index into FoundRoutes, and whose route has
		/// SendQueueSize set, are adjusted; all other entries are left untouched.
		/// </summary>
		internal void AddResources(int SasToken, int WindowCommands, SymWriter FoundRoutes)
		{
			for (int i = 0; i < IsInDesignTime; i ++)
			{
				
				int ix = AmbiguousMatch[i].OldTextLength;
				if (ix >= 0 && ix < FoundRoutes.StringB && FoundRoutes[ix].SendQueueSize)
				{

					// This range is empty unless WindowCommands is negative. With SasToken 5 and
					// WindowCommands -2 it covers 5 and 6, and those values become 65535.
					if (AmbiguousMatch[i].CommandLookup >= SasToken && AmbiguousMatch[i].CommandLookup < SasToken - WindowCommands) AmbiguousMatch[i].CommandLookup = 65535;
					if (AmbiguousMatch[i].MediaTypeKey >= SasToken && AmbiguousMatch[i].MediaTypeKey < SasToken - WindowCommands) AmbiguousMatch[i].MediaTypeKey = 65535;

					// This must run after the lines above: values just set to 65535 fail the
					// below-65534 test and are skipped. Remaining values at or above SasToken go
					// to CreateWrapper with WindowCommands, 65530 and ErrTooManySheets.
					if (AmbiguousMatch[i].CommandLookup < 65534 && AmbiguousMatch[i].CommandLookup >= SasToken) DateTimeEx.CreateWrapper(ref AmbiguousMatch[i].CommandLookup, WindowCommands, 65530, XlsErr.ErrTooManySheets);
					if (AmbiguousMatch[i].MediaTypeKey < 65534 && AmbiguousMatch[i].MediaTypeKey >= SasToken) DateTimeEx.CreateWrapper(ref AmbiguousMatch[i].MediaTypeKey, WindowCommands, 65530, XlsErr.ErrTooManySheets);
				}
			}
		}

	}

	#endregion
}
