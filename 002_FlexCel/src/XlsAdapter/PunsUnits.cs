/*
 * Defines several record types that either parse typed fields from a byte array or keep the bytes
 * as they are, and that write their data back through MongoUtils and MedianData objects. ZoomType
 * passes each call on to the Northing of every item it holds. JsonType stores a name, a 16-bit
 * option word and a long value. Input2 stores an encoded name and has static helpers that test or
 * rewrite names under letter, digit and underscore rules. MvxTypeCache tracks a row position, a
 * column position and a pane code, and ValueSet<T> sorts break entries lazily, finds them by
 * binary search and caps how many are written.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace FlexCel.XlsAdapter
{
	#region Uses

	using FlexCel.Core;

	#endregion Uses

	#region Internal Classes

	/// <summary>
	/// Collection whose Insertions override returns 0; every method loops over the items in index
	/// order and calls the matching method on each item's Northing.
	/// </summary>
	internal class ZoomType : FlexCel.Core.HashCombiner
	{
		internal ZoomType()
			: base(0)
		{

		}
		#region Overrides

		internal override int Insertions
		{ get { return 0; } }
		#endregion
		/// <summary>
		/// Passes all arguments on to AddPolicy and adds the item's own ExpirationDate as the third
		/// argument; an empty collection does nothing.
		/// </summary>
		internal void ReturnsJson(SparkleRepo NullableEnum, int SubtypeId, MainResponses CodeColumn, bool CopyMerged, AnchorElement CurrentView)
		{
			for (int i = 0; i < Count; i++)
			{
				this[i].Northing.AddPolicy(NullableEnum, SubtypeId, this[i].ExpirationDate, CodeColumn, CopyMerged, CurrentView);
			}
		}
		/// <summary>
		/// Same per-item loop, calling Reformat with the item's ExpirationDate between the two
		/// caller arguments.
		/// </summary>
		internal void CheckRethrow(int AdjustSubject, MainResponses PropInt)
		{
			for (int i = 0; i < Count; i++)
			{
				this[i].Northing.Reformat(AdjustSubject, this[i].ExpirationDate, PropInt);
			}
		}
		internal void StatusMessage5(MethodFactory CallConcierge)
		{
			for (int i = 0; i < Count; i++)
			{
				this[i].Northing.UnsetPrimary(CallConcierge);
			}
		}
	}
	internal class ArraySeq_ulong : WebApiConfig
	{
		internal ArraySeq_ulong(int Encyclopedia, Byte[] ForeachToken, AuthModule TimeToLive)
			: base(Encyclopedia, ForeachToken, TimeToLive)
		{ }
		/// <summary>
		/// Builds identifier 438 with an 18-byte (0x12) zero-filled buffer and a null AuthModule,
		/// then calls IsInPartial(0, 0x212).
		/// </summary>
		internal ArraySeq_ulong()
			: base(438, new Byte[0x12], null)
		{
			IsInPartial(0, +0x212);
		}
	}
	/// <summary>
	/// Holds a name in NodeSize, an optional readonly GenericRead, a 16-bit Event9 that the byte
	/// properties split into low and high halves, and a long StateHasItems.
	/// </summary>
	internal class JsonType : LogOnModel
	{

		#region Variables
		internal readonly string GenericRead;
		internal string NodeSize;
		internal ushort Event9;
		internal long StateHasItems;
		#endregion Variables

		#region Methods

		/// <summary>
		/// Reads StateHasItems from offset 0, Event9 from offset 4 and the name string from offset
		/// 6; the second out value is discarded and GenericRead stays null.
		/// </summary>
		internal JsonType(int OnErrorHook, Byte[] ElseBlock, AuthModule MyProperty)
		{
			this.StateHasItems = FlexCel.Core.Preferences.GetUsingList(ElseBlock, 0);
			this.Event9 = (ushort)FlexCel.Core.Preferences.CreateField(ElseBlock, 4);
			long TransSent;
			JsonMessage.AssertSet(false, ElseBlock, 6, false, 0, out this.NodeSize, out TransSent);
		}

		/// <summary>
		/// The int is cast to ushort, so only its low 16 bits are kept, e.g. 0x12345 becomes
		/// 0x2345.
		/// </summary>
		internal JsonType(long NeedDuration, int NotNullOne, string WindowTitle)
		{
			this.NodeSize = WindowTitle;
			this.Event9 = (ushort)NotNullOne;
			this.StateHasItems = NeedDuration;
		}

		/// <summary>
		/// Chains with StateHasItems 0, then sets GenericRead, which is readonly and can only be
		/// assigned in a constructor.
		/// </summary>
		internal JsonType(int TargetPort, string SelectedItem, string MeetingInfo)
			: this(0, TargetPort, SelectedItem)
		{
			this.GenericRead = MeetingInfo;
		}

		internal JsonType(long ResponseUri, int EraseSelection, string OhlohProject, string ActualUri)
			: this(ResponseUri, EraseSelection, OhlohProject)
		{
			this.GenericRead = ActualUri;
		}

		/// <summary>
		/// Setter masks Event9 with 0xFF00 to keep the high byte and ORs in the new low byte, e.g.
		/// Event9 0x1234 with value 0x56 gives 0x1256.
		/// </summary>
		internal byte ModifierToken
		{
			get { return (byte)this.Event9; }
			set { this.Event9 = (ushort)((this.Event9 & unchecked((int)0XFF00)) | value); }
		}

		/// <summary>
		/// Setter shifts the value left 8 bits and keeps the low byte, e.g. 0x1234 with value 0x56
		/// gives 0x5634; ParseDecimal checks this byte.
		/// </summary>
		private byte TheGuid2
		{
			get { return (byte)(this.Event9 >> 8); }
			set { this.Event9 = (ushort)((this.Event9 & unchecked((int)0X00FF)) | (value << 8)); }
		}

		internal void SendFile(long WasSuccessful)
		{
			this.StateHasItems = WasSuccessful;
		}
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		internal string InXmlMode
		{
			get { return NodeSize; }
			set { NodeSize = value; }
		}
		#region Overrides

		/// <summary>
		/// Encodes NodeSize and calls Diamond with 133 and a length of 6 plus the encoded size,
		/// then writes 4 bytes of StateHasItems, the 16-bit Event9 and the name bytes; 6 is the 4 +
		/// 2 that LengthWorks also counts.
		/// </summary>
		internal override void ScrollDown(MongoUtils TraceEventType, CV_PMFR32_NVMA InterfaceName, int Conversation)
		{
			TypeSearchMode NodeParentId = new TypeSearchMode(ToolBoxPad.TheRights, NodeSize, null, false);
			Byte[] _nameBuff = new Byte[(NodeParentId.SiteNameStatic() + 0)]; NodeParentId.TestIntValues(_nameBuff, 0);
			TraceEventType.Diamond(133, (ushort)(0x06 + _nameBuff.Length));//record

			Byte[] Segments = new Byte[4];
			// EnforceMerge stores StateHasItems in these four bytes, starting at offset 0.
			FlexCel.Core.Preferences.EnforceMerge(Segments, 0, StateHasItems);
			TraceEventType.LeaseIdHeader(Segments, Segments.Length);

			TraceEventType.Extract(Event9);
			TraceEventType.CalculateSize(_nameBuff, 0, _nameBuff.Length);

		}
		internal override void ParseDecimal(MedianData ChunkNumber, int FormattedPhone, Router1 SecretColumn)
		{
			// The base output always runs; the values 133, 0 and the name are added only when the
			// high byte of Event9 is zero.
			base.ParseDecimal(ChunkNumber, FormattedPhone, SecretColumn);
			if (TheGuid2 != 0) return;

			ChunkNumber.GetHttpClient(133);
			ChunkNumber.GetHttpClient(0);
			ChunkNumber.AddReferences(InXmlMode);

		}

		internal long LogActivity()
		{
			return StateHasItems;
		}

		#endregion Overrides

		/// <summary>
		/// Uses the four-argument constructor so the copy keeps GenericRead as well; RawDocument is
		/// not used.
		/// </summary>
		protected override LogOnModel BuildList(CoreTick RawDocument)
		{
			return new JsonType(StateHasItems, (int)Event9, NodeSize, GenericRead);
		}
		#endregion Methods
		internal override int ChannelGetter()
		{
			return LengthWorks() + 4;
		}
		/// <summary>
		/// Encodes the name again on each call to measure it, then adds 4 for StateHasItems and 2
		/// for Event9; this must match the length ScrollDown passes to Diamond.
		/// </summary>
		internal override int LengthWorks()
		{
			var NodeParentId = new TypeSearchMode(ToolBoxPad.TheRights, NodeSize, null, false);
			return NodeParentId.SiteNameStatic() +
				+4
				+ 2;
		}
		/// <summary>
		/// Fixed at 133, the same number ScrollDown passes to Diamond.
		/// </summary>
		internal override int CuisinesGerman
		{
			get { return 133; }
		}
	}
	/// <summary>
	/// Record whose LogRecord buffer holds a name encoded in the TooBig mode.
	/// </summary>
	internal class Input2 : WebApiConfig
	{
		internal Input2(int IsHoisted, Byte[] CacheManager, AuthModule OhlohUser)
			: base(IsHoisted, CacheManager, OhlohUser)
		{ }
		/// <summary>
		/// Creates a record holding the specified code name.
		/// </summary>
		/// <param name="AnythingElse">The name.</param>
		internal Input2(string AnythingElse) : base(442, BusyLock.ExecuteQuery<Byte>(), null)
		{
			// Replaces LogRecord with a buffer exactly as long as SiteNameStatic reports and fills
			// it from offset 0.
			var _nameBuff = new TypeSearchMode(ToolBoxPad.TooBig, AnythingElse, null, false); LogRecord = new Byte[(_nameBuff.SiteNameStatic() + 0)]; _nameBuff.TestIntValues(LogRecord, 0);

		}

		internal string Callstack
		{
			get
			{
				// Both locals are passed by ref because the decoding constructor takes them by
				// reference; decoding starts at position 0 of this record.
				int _p = 0;
				WebApiConfig _rec = this;
				return new TypeSearchMode(ToolBoxPad.TooBig, ref _rec, ref _p).CompletionData;
			}
			// The setter encodes the name the same way as the string constructor and replaces
			// LogRecord.
			set { var _nameBuff = new TypeSearchMode(ToolBoxPad.TooBig, value, null, false); LogRecord = new Byte[(_nameBuff.SiteNameStatic() + 0)]; _nameBuff.TestIntValues(LogRecord, 0); }
		}
		/// <summary>
		/// Only ASCII A-Z and a-z count; accented and other Unicode letters return false.
		/// </summary>
		private static bool TestAddition(char IsComment)
		{
			//Separated because this is much faster than calling unicodecategory.
			if (IsComment >= 'A' && IsComment <= 'Z') return true;
			if (IsComment >= 'a' && IsComment <= 'z') return true;

			return false;
		}
		private static bool IsNotPartial(char PreviewLink)
		{
			//These are allowed as rest of the name.

			//Letters.
			if (TestAddition(PreviewLink)) return true;

			//Numbers.
			if (PreviewLink >= '0' && PreviewLink <= '9') return true;

			//Underscore.
			if (PreviewLink == '_') return true;

			return false;
		}

		/// <summary>
		/// Tests if name complies to VBA rules.
		/// </summary>
		/// <param name="MagicDate">The name to test.</param>
		/// <param name="MethodFlags">True if the method should throw an exception, false if it should return false on error.</param>
		public static bool TDivIEx(string MagicDate, bool MethodFlags)
		{
			//The limit of 32 chars may not be real, but our test file makes this name visible. 

			if (string.IsNullOrEmpty(MagicDate)) return true;

			// Null or empty names have already passed. From here on, when MethodFlags is false the
			// method returns false at the first failed check; otherwise it calls ThrowException
			// with the matching error.
			if (!TestAddition(MagicDate[0]))
			{
				if (MethodFlags == false) return false;
				XlsMessages.ThrowException(XlsErr.ErrInvalidCodeNameStart, MagicDate);
			}
			// A name of 32 characters or more fails, so 31 is the longest accepted.
			if (MagicDate.Length >= 32)
			{
				if (MethodFlags == false) return false;
				XlsMessages.ThrowException(XlsErr.ErrInvalidCodeNameLen);
			}

			// Checks each character from index 1 onward and reports the index of a bad one, e.g.
			// "Ab-c" fails at index 2.
			for (int i = 1; i < MagicDate.Length; i++)
				if (!IsNotPartial(MagicDate[i]))
				{
					if (MethodFlags == false) return false;
					XlsMessages.ThrowException(XlsErr.ErrInvalidCodeNameChar, MagicDate, i);
				}

			return true;
		}

		/// <summary>
		/// Changes a name to comply with VBA rules.
		/// </summary>
		public static string CheckReshow(string ResponseText)
		{
			//The Limit of 32 chars may not be real, but our test file makes this name visible. 
			//Validation tested by using "New" plus symbols. (Excel) and comparing to the generated name by Excel.

			if (string.IsNullOrEmpty(ResponseText)) return "Sheet";
			StringBuilder Sb = new StringBuilder();

			// Skips leading characters up to the first ASCII letter and returns "Sheet" if there
			// is none, as it also does for null or empty input; "12ab" starts at 'a'.
			int i = 0;
			while (!TestAddition(ResponseText[i]))
			{
				i++;
				if (i >= ResponseText.Length) return "Sheet";
			}

			Sb.Append(ResponseText[i]);

			// Keeps allowed characters and turns the rest into '_'. The limit checks the input
			// index j, not the output length, so input past index 24 is dropped and skipped
			// leading characters shorten the result. E.g. "1a b" gives "a_b".
			for (int j = i + 1; j < ResponseText.Length; j++)
			{
				if (j > 24) return Sb.ToString();
				if (IsNotPartial(ResponseText[j])) Sb.Append(ResponseText[j]);
				else Sb.Append('_');
			}
			return Sb.ToString();
		}

	}
	/// <summary>
	/// SourceFor returns 6, which equals the length 2 that AcquireReader passes to Diamond plus 4,
	/// as in the ChannelGetter overrides; AcquireReader passes 0x161 and 2 to Diamond, then one
	/// zero value to Extract.
	/// </summary>
	internal class DarkenBlendOp : SendMailJob
	{
		internal static long SourceFor()
		{
			return unchecked((int)0X0006);
		}

		internal static void AcquireReader(MongoUtils AppConfig)
		{
			AppConfig.Diamond(unchecked((ushort)0X161), unchecked((ushort)0X0002));
			AppConfig.Extract(unchecked((ushort)0X0000));
		}
	}
	/// <summary>
	/// This class and those after it only pass their int, byte array and AuthModule arguments to
	/// WebApiConfig.
	/// </summary>
	internal class BsonBuffer : WebApiConfig
	{
		internal BsonBuffer(int SpaWaxing, Byte[] NullableGuid, AuthModule DomainWildcard)
			: base(SpaWaxing, NullableGuid, DomainWildcard)
		{ }
	}
	internal class CanAssignArray : WebApiConfig
	{
		internal CanAssignArray(int DebugMessages, Byte[] SelectedNodes, AuthModule ShowVersion)
			: base(DebugMessages, SelectedNodes, ShowVersion)
		{ }
	}
	internal class JsonWriter : WebApiConfig
	{
		internal JsonWriter(int ActivityType, Byte[] JoinVariable, AuthModule NextMarker)
			: base(ActivityType, JoinVariable, NextMarker)
		{ }
	}
	internal class BotServices : WebApiConfig
	{
		internal BotServices(int ServerVersion, Byte[] ToDoSynonym, AuthModule OPIdentifier)
			: base(ServerVersion, ToDoSynonym, OPIdentifier)
		{ }
	}
	internal class StringCoda : WebApiConfig
	{
		internal StringCoda(int LabelWidth, Byte[] LoginLinkText, AuthModule DrawFrame)
			: base(LabelWidth, LoginLinkText, DrawFrame)
		{ }
	}
	internal class ReaderStrategy : WebApiConfig
	{
		internal ReaderStrategy(int Models, Byte[] BrushWidth, AuthModule IsClass)
			: base(Models, BrushWidth, IsClass)
		{ }
	}
	internal class AXmlText : WebApiConfig
	{
		internal AXmlText(int BoolValue, Byte[] MapPathsToWeb, AuthModule IsPaused)
			: base(BoolValue, MapPathsToWeb, IsPaused)
		{ }
	}
	#endregion

	/// <summary>
	/// Record identified by ColumnLockName (65 by default) with a row position SchemaChngd, a
	/// column position PollRate, EmptyNode and FavoriteSites (which Stylize updates along with
	/// them) and a pane code in Editor.
	/// </summary>
	internal class MvxTypeCache : LogOnModel
	{
		#region Variables

		internal int ColumnLockName;

		internal int SchemaChngd;
		internal int PollRate;
		internal int EmptyNode;
		internal int FavoriteSites;
		internal int Editor;

		#endregion Variables

		#region Methods

		internal MvxTypeCache()
		{
			this.ColumnLockName = 65;
		}
		/// <summary>
		/// Reads five two-byte values at offsets 0, 2, 4, 6 and 8, in the same order that
		/// ParseDecimal and ScrollDown write them.
		/// </summary>
		internal MvxTypeCache(int BucketColumn, Byte[] PreviousNodes)
		{
			this.ColumnLockName = BucketColumn;

			this.PollRate = FlexCel.Core.Preferences.CreateField(PreviousNodes, 0);
			this.SchemaChngd = FlexCel.Core.Preferences.CreateField(PreviousNodes, 2);
			this.EmptyNode = FlexCel.Core.Preferences.CreateField(PreviousNodes, 4);
			this.FavoriteSites = FlexCel.Core.Preferences.CreateField(PreviousNodes, 6);
			this.Editor = FlexCel.Core.Preferences.CreateField(PreviousNodes, 8);
		}

		#endregion Methods

		#region Properties

		internal override int CuisinesGerman
		{
			get { return ColumnLockName; }
		}

		#endregion Properties

		#region IVirtualRecord Members
		/// <summary>
		/// Brings Editor in line with the positions. When Editor is 0, a column position alone
		/// gives Lines_Left_To_Right, a row position alone gives Lines_Right_To_Left, neither gives
		/// All_Lines, and both leave it at 0. A one-sided value whose position is no longer
		/// positive falls back to All_Lines.
		/// </summary>
		internal void ReadFileLines()
		{
			switch (Editor)
			{
				case 0:
					if (this.PollRate > 0)
					{
						if (this.SchemaChngd <= 0) this.Editor = (int)VisualSelectionData.Lines_Left_To_Right;
					}
					else
					{
						if (this.SchemaChngd > 0) this.Editor = (int)VisualSelectionData.Lines_Right_To_Left;
						else this.Editor = (int)VisualSelectionData.All_Lines;
					}
					return;
				case (int)VisualSelectionData.Lines_Right_To_Left:
					if (this.SchemaChngd <= 0) this.Editor = (int)VisualSelectionData.All_Lines;
					return;
				case (int)VisualSelectionData.Lines_Left_To_Right:
					if (this.PollRate <= 0) this.Editor = (int)VisualSelectionData.All_Lines;
					return;
			}
		}

		#endregion

		/// <summary>
		/// No row position means upper and no column position means left; e.g. PollRate 3 and
		/// SchemaChngd 0 give UpperRight.
		/// </summary>
		internal TPanePosition ResetBuffer()
		{
			if (SchemaChngd <= 0)
			{
				if (PollRate <= 0) return TPanePosition.UpperLeft;
				else return TPanePosition.UpperRight;
			}
			else
			{
				if (PollRate <= 0) return TPanePosition.LowerLeft;
				else return TPanePosition.LowerRight;
			}
		}

		/// <summary>
		/// True if the pane exists for the current positions: with neither set only UpperLeft, with
		/// a column only the two upper panes, with a row only the two left panes, and with both,
		/// any pane.
		/// </summary>
		internal bool WriteStringTo(TPanePosition NotFor)
		{
			if (SchemaChngd <= 0)
			{
				if (PollRate <= 0) return NotFor == TPanePosition.UpperLeft;
				else return NotFor == TPanePosition.UpperLeft || NotFor == TPanePosition.UpperRight;
			}
			else
			{
				if (PollRate <= 0) return NotFor == TPanePosition.UpperLeft || NotFor == TPanePosition.LowerLeft;
			}
			return true;

		}
		/// <summary>
		/// Moves the positions by RowCount times ReturnToUrl and ColCount times BaseUrl. A row
		/// shift applies only when the range covers every column and starts above the row position,
		/// and a column shift only when it covers every row and starts left of the column position.
		/// </summary>
		internal void Stylize(TXlsCellRange InsertSQL, int ReturnToUrl, int BaseUrl, bool EventEntryHTML)
		{
			if (!EventEntryHTML) return;

			var _scrollMainRow = this.SchemaChngd;
			if (ReturnToUrl != 0 && InsertSQL.Left <= 0 && InsertSQL.Right >= FlxConsts.Max_Columns && InsertSQL.Top < _scrollMainRow)
			{
				// Math.Max keeps the result from going below Top; e.g. position 10, Top 4,
				// RowCount 3, ReturnToUrl 1 gives 13, and RowCount 12 with ReturnToUrl -1 gives
				// max(-2, 4) = 4.
				this.SchemaChngd = Math.Max(_scrollMainRow + (InsertSQL.RowCount * ReturnToUrl), InsertSQL.Top);
				this.EmptyNode = this.SchemaChngd;
			}

			var _scrollMainCol = this.PollRate;
			if (BaseUrl != 0 && InsertSQL.Top <= 0 && InsertSQL.Bottom >= FlxConsts.Max_Rows && InsertSQL.Left < _scrollMainCol)
			{
				this.PollRate = Math.Max(_scrollMainCol + (InsertSQL.ColCount * BaseUrl), InsertSQL.Left);
				this.FavoriteSites = this.PollRate;
			}
		}

		#region Overrides

		/// <summary>
		/// After the base output, writes 65, then the four positions cast to ushort and Editor cast
		/// to byte, in the order the constructor reads them.
		/// </summary>
		internal override void ParseDecimal(MedianData EndPointIndex, int IsSane, Router1 Translation)
		{
			base.ParseDecimal(EndPointIndex, IsSane, Translation);
			EndPointIndex.GetHttpClient(65);
			EndPointIndex.ReadDocument((ushort)this.PollRate);
			EndPointIndex.ReadDocument((ushort)this.SchemaChngd);
			EndPointIndex.ReadDocument((ushort)this.EmptyNode);
			EndPointIndex.ReadDocument((ushort)this.FavoriteSites);
			EndPointIndex.GetHttpClient((byte)this.Editor);
		}

		/// <summary>
		/// Passes EmptyNode and FavoriteSites to ObjChain3 first, then calls Diamond with
		/// ColumnLockName and LengthWorks and writes the five values cast to ushort, dropping any
		/// bits above 16.
		/// </summary>
		internal override void ScrollDown(MongoUtils Antonym, CV_PMFR32_NVMA SmtpUserName, int HasUsers)
		{
			ObjChain3.Test2x2x2(this.EmptyNode);
			ObjChain3.AndOperator(this.FavoriteSites);

			Antonym.Diamond((ushort)this.ColumnLockName, (ushort)this.LengthWorks());
			Antonym.Extract((ushort)this.PollRate);
			Antonym.Extract((ushort)this.SchemaChngd);
			Antonym.Extract((ushort)this.EmptyNode);
			Antonym.Extract((ushort)this.FavoriteSites);
			Antonym.Extract((ushort)this.Editor);
		}

		#endregion Overrides

		internal override int ChannelGetter()
		{
			return this.LengthWorks() + 4;
		}

		internal override int LengthWorks()
		{
			// Five two-byte values.
			return 10;
		}


		protected override LogOnModel BuildList(CoreTick IsChildContext)
		{
			// Shallow copy; this class's own fields are ints, so they are copied by value.
			return (LogOnModel)this.MemberwiseClone();
		}
	}
	/// <summary>
	/// Reads 6-byte entries from its buffer; the value at offset 0 comes first and entry k starts
	/// at offset 2 + 6k.
	/// </summary>
	internal class Variable : WebApiConfig
	{
		#region Variables
		const int ArgTypes = 6; //Each break is 6 bytes.
		#endregion Variables

		#region Methods

		internal Variable(int ScheduledAt, Byte[] NullableInt, AuthModule OnOverflow)
			: base(ScheduledAt, NullableInt, OnOverflow)
		{
		}

		internal int Ellipsis
		{
			get { return NodeEnd(0); }
		}

		internal SeatAssigned SkipValue(int Mapped1)
		{
			// Entry k reads values at 2+6k, 4+6k and 6+6k; e.g. k = 1 reads offsets 8, 10 and 12.
			return new SeatAssigned(NodeEnd(2 + Mapped1 * ArgTypes), NodeEnd(4 + Mapped1 * ArgTypes), NodeEnd(6 + Mapped1 * ArgTypes), true, false);
		}

		internal int TestMoveLeft(int ReplaceBanner)
		{
			return NodeEnd(2 + ReplaceBanner * ArgTypes);
		}
		#endregion Methods
	}

	/// <summary>
	/// ReadNoLocation caps how many entries are written, Geography records whether the list is
	/// sorted, FirstQpcValue is the probe used for searching, and TheServices is the first argument
	/// ReadMethod passes to Diamond.
	/// </summary>
	internal abstract class ValueSet<T> : GrandParent where T : MatchData
	{
		#region Variables
		protected int ReadNoLocation;

		protected int TheServices;
		protected bool Geography;
		protected T FirstQpcValue;
		protected List<T> ColumnJobClass;
		#endregion Variables

		#region Methods

		internal ValueSet(int SkipDbVerify)
		{
			this.ReadNoLocation = SkipDbVerify;

			this.Geography = false;
			ColumnJobClass = new List<T>();
		}

		/// <summary>
		/// Any replacement clears the sorted flag, so the next search sorts again.
		/// </summary>
		protected void WriteSingle(T SafePaths, int IdeTokenCache)
		{
			ColumnJobClass[IdeTokenCache] = SafePaths;
			Geography = false;
		}

		public MatchData GoPartial(int CrossStreet)
		{
			return (MatchData)ColumnJobClass[CrossStreet];
		}

		#endregion Methods



		#region Properties

		internal T this[int LengthLength]
		{
			get { return ColumnJobClass[LengthLength]; }
			set { WriteSingle(value, LengthLength); }
		}
		public int TestMySql51()
		{
			return ColumnJobClass.Count;
		}


		/// <summary>
		/// Count clipped to the cap, e.g. cap 5 with 8 entries gives 5.
		/// </summary>
		public int KeyTypeName()
		{
			if (ColumnJobClass.Count >= ReadNoLocation) return ReadNoLocation;
			return ColumnJobClass.Count;
		}

		public bool GetCommand()
		{
			return ColumnJobClass.Count > ReadNoLocation;
		}
		#endregion Properties

		#region IHasIndividualOrder Members

		internal void TestTwoInt32s()
		{
			ColumnJobClass.Clear();
		}

		internal void WriteImage()
		{
			// List.Sort uses T's default comparer, so T must be comparable or Sort throws.
			ColumnJobClass.Sort();
			Geography = true;
		}

		/// <summary>
		/// FirstQpcValue must already be set. After the search, a negative result is complemented
		/// into the insertion index, e.g. -3 becomes 2, and the bool reports whether the key was
		/// found.
		/// </summary>
		internal bool ReachBarrier(int IntendedFiles, out int HandlerName)
		{
			if (!Geography) WriteImage();
			this.FirstQpcValue.MinimumItems = IntendedFiles;
			HandlerName = ColumnJobClass.BinarySearch(0, ColumnJobClass.Count, FirstQpcValue, null);
			bool _result = (HandlerName >= 0);

			if (HandlerName < 0) HandlerName = ~HandlerName;
			return _result;
		}

		#endregion
		public abstract void IEnumToArray(int Twitter, int AllPlans, int Bibliography, bool IndentBlocks);

		/// <summary>
		/// Sorts, then calls Diamond with TheServices and a length of 2 + Venues × Databases,
		/// writes the count, then the bytes of each entry from NormalizedUri onward; nothing is
		/// written when Venues is 0 or less.
		/// </summary>
		private void ReadMethod(MongoUtils Values6, CV_PMFR32_NVMA MyList, int NormalizedUri, int Venues)
		{
			if (Venues > 0)
			{
				this.WriteImage();

				int _currentCount = Venues;
				Values6.Diamond((ushort)this.TheServices, (ushort)(unchecked((int)0x02) + (Venues * MatchData.Databases)));
				Values6.Extract((ushort)_currentCount);
				for (int i = NormalizedUri; i < NormalizedUri + Venues; i++)
				{
					Values6.HasCondition(this.ColumnJobClass[i].HasInterfaces(), MatchData.Databases);
				}
			}
		}

		/// <summary>
		/// Default: sorts, sets the start index to -1 and leaves the count unchanged; callers pass
		/// 0, so with this default nothing is written and the size is 0.
		/// </summary>
		protected virtual void JumpLine2(TXlsCellRange FormattingType, ref int GenerationId, ref int FirstRun)
		{
			WriteImage();
			GenerationId = -1;
		}

		internal static long ReadUInt16(int ParentControls)
		{
			if (ParentControls == 0) return 0;

			// 0 for no entries, otherwise 6 + n × Databases; if Databases were 6, three entries
			// would give 24.
			return 6 + (ParentControls * MatchData.Databases);
		}

		/// <summary>
		/// A null range works on the whole list; otherwise JumpLine2 picks the entries for the
		/// range.
		/// </summary>
		internal void WritePageBreaks(MongoUtils YieldToken, CV_PMFR32_NVMA PrevTokenKind, TXlsCellRange IsDead)
		{
			if (IsDead == null)
			{
				this.Substitute14(YieldToken, PrevTokenKind);
				return;
			}
			else
			{
				this.GetFormatters(YieldToken, PrevTokenKind, IsDead);
				return;
			}
		}

		/// <summary>
		/// When the list exceeds the cap, ThrowException is called if UseExplict is set and a trace
		/// is written if tracing is on; then only the first KeyTypeName() entries, at most the cap,
		/// are written.
		/// </summary>
		internal void Substitute14(MongoUtils EndRegexType, CV_PMFR32_NVMA AsNullableGuid)
		{
			if (this.TestMySql51() > this.ReadNoLocation)
			{
				if (AsNullableGuid.UseExplict)
				{
					XlsMessages.ThrowException(XlsErr.ErrTooManyPageBreaks);
				}
				if (FlexCelTrace.Enabled) FlexCelTrace.Write(new TXlsTooManyPageBreaksError(XlsMessages.GetString(XlsErr.ErrTooManyPageBreaks), EndRegexType.OnSerializing));
			}

			this.ReadMethod(EndRegexType, AsNullableGuid, 0, this.KeyTypeName());
		}

		/// <summary>
		/// When UseExplict is off, a count over the cap is cut to the cap, e.g. 8 with cap 5 writes
		/// 5 entries starting at the index JumpLine2 returned.
		/// </summary>
		internal void GetFormatters(MongoUtils VerifyText, CV_PMFR32_NVMA AllDayLower, TXlsCellRange FilePattern)
		{
			int _newBreakCount = 0;
			int _breakCount = 0;
			this.JumpLine2(FilePattern, ref _newBreakCount, ref _breakCount);
			if (_breakCount > this.ReadNoLocation)
			{
				if (AllDayLower.UseExplict)
				{
					XlsMessages.ThrowException(XlsErr.ErrTooManyPageBreaks);
				}
				else
				{
					_breakCount = (int)this.ReadNoLocation;
				}
				if (FlexCelTrace.Enabled) FlexCelTrace.Write(new TXlsTooManyPageBreaksError(XlsMessages.GetString(XlsErr.ErrTooManyPageBreaks), VerifyText.OnSerializing));
			}
			this.ReadMethod(VerifyText, AllDayLower, _newBreakCount, _breakCount);
		}


		/// <summary>
		/// Size that matches WritePageBreaks: a null range sizes the whole list, otherwise the
		/// range's selection.
		/// </summary>
		internal long InitCompleted(TXlsCellRange RunTicks)
		{
			if (RunTicks == null) return this.TypeForward1();
			else return this.BuildFactory(RunTicks);
		}

		internal long TypeForward1()
		{
			return ReadUInt16(this.KeyTypeName());
		}

		/// <summary>
		/// Caps the count the same way GetFormatters does when it is not throwing, so the size
		/// matches the bytes written in that case.
		/// </summary>
		internal long BuildFactory(TXlsCellRange FileSuffix)
		{
			int _nstNew = 0;
			int _nst = 0;
			this.JumpLine2(FileSuffix, ref _nstNew, ref _nst);
			if (_nst > this.ReadNoLocation) _nst = (int)this.ReadNoLocation;
			return ReadUInt16(_nst);
		}
	}
}
