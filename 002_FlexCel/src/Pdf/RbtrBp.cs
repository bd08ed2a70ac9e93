/*
 * Defines the data holders behind several index-keyed lookup tables. Several classes follow one
 * pattern: an allocation method sizes an array, setters fill it by index, and lookups
 * binary-search the filled array for a code. Publicize.CheckGeneral and GuidHeap.ConvertEnum are
 * those lookups. Qtz205Job.AsReadOnly turns its Disable kind into a fixed number. DetailDto is the
 * abstract base whose ConvertEnum performs such a lookup.
 */
using System;
using System.Collections.Generic;
using FlexCel.Pdf;
using ActionJackson = FlexCel.Pdf.ActionJackson;

namespace FlexCel.Pdf
{
	#region Enums

	internal struct SsaInstruction
	{
		private ushort ClusterDnsCmd;
		private ushort[] ErrorShown;

		/// <summary>
		/// The array reference is stored as given, so later changes to the caller's array show
		/// through.
		/// </summary>
		public SsaInstruction(ushort[] Nullreal, ushort Northing)
		{
			ClusterDnsCmd = Northing;
			ErrorShown = Nullreal;
		}
	}

	/// <summary>
	/// A jagged SsaInstruction table. ParseFile sizes the outer array, SwitchMode7 allocates one
	/// row and PrintDouble fills a cell. Writing a cell before its row exists throws
	/// NullReferenceException.
	/// </summary>
	internal class Behavior1 : GetStatistics
	{
		SsaInstruction[][] HttpVerbMask;

		internal void ParseFile(int IsConditional)
		{
			HttpVerbMask = new SsaInstruction[IsConditional][];
		}

		internal void SwitchMode7(int DetailKey, int IsManaged)
		{
			HttpVerbMask[DetailKey] = new SsaInstruction[IsManaged];
		}

		internal void PrintDouble(int ConfigPath, int VisualElement, ushort[] PurgeStorage, ushort InSendBytes)
		{
			HttpVerbMask[ConfigPath][VisualElement] = new SsaInstruction(PurgeStorage, InSendBytes);
		}
	}
	#endregion

	#region Ranges

	internal class RegexCache
	{
		public ushort[] LastLineEnd;
		public ushort[] FakeControl;
		public ushort[] RawMap;
		public ChunkedCons[] Runtime;
	}
	#endregion

	#region Mappings
	internal class Publicize : FieldDirection
	{
		Renderer[] LogToConsole;

		internal void Gather(int VisualLine)
		{
			// Must run before SetToInvalid, which writes into this array by index.
			LogToConsole = new Renderer[VisualLine];
		}

		internal void SetToInvalid(int Sub2ProperName, ushort TildeToken, ushort OptionalList, ushort Successors)
		{
			LogToConsole[Sub2ProperName] = new Renderer(TildeToken, OptionalList, Successors);
		}

		/// <summary>
		/// Builds a key whose first two fields equal the code and binary-searches with
		/// BitSet.DeclaredKey. The array must therefore be filled in that comparer's order. A miss
		/// returns 0; a hit returns the matched entry's ILanguage.
		/// </summary>
		internal override int CheckGeneral(ushort Dashes)
		{
			Renderer Compares = new Renderer(Dashes, Dashes, 0);
			int Index = Array.BinarySearch(LogToConsole, Compares, BitSet.DeclaredKey);
			if (Index < 0) return 0;
			return LogToConsole[Index].ILanguage;
		}
	}

	#region TgaExporter
	/// <summary>
	/// Each of the three arrays has its own allocator (OnReceiving, MoveViewRight, AcceptVisitor),
	/// which must run before that array's setter.
	/// </summary>
	internal class TgaExporter : GetStatistics
	{
		DetailDto[] Ellipsized;
		DetailDto[] StopTime;
		ChunkedCons[] NameProperty;

		internal void OnReceiving(int FrameIndex)
		{
			Ellipsized = new DetailDto[FrameIndex];
		}

		internal void MoveViewRight(int TextViewState)
		{
			StopTime = new DetailDto[TextViewState];
		}

		internal void CloseNamespace(int DefaultKey, DetailDto ProgressDialog)
		{
			Ellipsized[DefaultKey] = ProgressDialog;
		}

		internal void RemoveHandlers(int FooDependency, DetailDto FavoriteSiteId)
		{
			StopTime[FooDependency] = FavoriteSiteId;
		}

		internal void AcceptVisitor(int AnythingElse)
		{
			NameProperty = new ChunkedCons[AnythingElse];
		}

		internal void GetTestCase(int FidOrder, ChunkedCons UnixEpoch)
		{
			NameProperty[FidOrder] = UnixEpoch;
		}
	}
	#endregion

	#region FxeIssCond
	internal struct Qtz205Job
	{
		/// <summary>
		/// A shared default instance: all numeric fields are 0 and ReplaceWith holds the enum's
		/// zero value.
		/// </summary>
		public static Qtz205Job RecordsCount;

		public Disable ReplaceWith;
		public short CausedBy;
		public short NoAccessors;
		public ushort SspiHandle;

		internal int AsReadOnly()
		{
			switch (ReplaceWith)
			{
				case Disable.HasIdIndex:
					return 0;

				case Disable.Final:
					return 6;

				case Disable.IsSelected:
					return 8;

				case Disable.UserEventType:
					return 10;

				// An unlisted Disable value is an internal error. The -1 only satisfies C#'s rule
				// that every path returns a value.
				default:
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
					return -1;
			}
		}
	}
	#endregion
	#endregion

	#region Conversions

	internal class FeedElement : GetStatistics
	{
		public HeightTreeNode[] Consecutive;
	}

	internal class LookupTable : FubuRequest
	{
		public bool CodeWScopeCode;
		public DetailDto IsEnumerable;
		public DetailDto Convertor;
		DummyNamespace[] LabelMap;
		Qtz205Job[][] YammerUserCode;


		internal LookupTable(bool LastChangeDate)
		{
			 CodeWScopeCode = LastChangeDate;
		}

		/// <summary>
		/// Content sizes the outer array and Present allocates one row. Display writes a cell, so
		/// it needs both to have run for that row.
		/// </summary>
		internal void Content(int Thumbnail)
		{
			YammerUserCode = new Qtz205Job[Thumbnail][];
		}

		internal void Present(int Response, int BTreeLocations)
		{
			YammerUserCode[Response] = new Qtz205Job[BTreeLocations];
		}

		internal void Display(int CancelDelegate, int TargetType, Qtz205Job LocalVarToken)
		{
			YammerUserCode[CancelDelegate][TargetType] = LocalVarToken;
		}

		internal void RemoveItemsAt(DummyNamespace[] ArrayRank)
		{
			LabelMap = ArrayRank;
		}
	}
	#endregion

	#region XlsFileHeaders
	/// <summary>
	/// A three-level jagged Qtz205Job table. GetTriggerKeys, GetState and CanDrag allocate levels
	/// one to three in that order, and OnSizeMotion then writes a single cell.
	/// </summary>
	internal class ListBlobEntry : FubuRequest
	{
		public DetailDto LastChain;
		public DetailDto MainGrid;
		DummyNamespace[] MarkerElement;

		Qtz205Job[][][] Literal;

		internal void GetTriggerKeys(int StreamsToSend)
		{
			Literal = new Qtz205Job[StreamsToSend][][];
		}

		internal void GetState(int Finallyblock, int CalculatedSize)
		{
			Literal[Finallyblock] = new Qtz205Job[CalculatedSize][];
		}

		internal void CanDrag(int HasEquals, int DisabledMode, int FillText)
		{
			Literal[HasEquals][DisabledMode] = new Qtz205Job[FillText];
		}

		internal void OnSizeMotion(int BusyToolTip, int InSend, int ScanInterval, Qtz205Job ToolbarIcon)
		{
			Literal[BusyToolTip][InSend][ScanInterval] = ToolbarIcon;
		}

		internal void SelectToken(DummyNamespace[] IsEventBus)
		{
			MarkerElement = IsEventBus;
		}
	}
	#endregion

	#region XlsRun
	internal abstract class DetailDto
	{
		/// <summary>
		/// GuidHeap implements this and returns -1 for a code it cannot convert.
		/// </summary>
		public abstract int ConvertEnum(ushort WordWrap);
	}

	internal struct DistinctClause
	{
		public ushort CommentRegEx;
		public ushort Automatic;
		public ushort StartOnLoad;

		/// <summary>
		/// Arguments map in field order: CommentRegEx, Automatic, StartOnLoad.
		/// </summary>
		public DistinctClause(ushort Select, ushort MatchCaseText, ushort Normalize)
		{
			CommentRegEx = Select;
			Automatic = MatchCaseText;
			StartOnLoad = Normalize;
		}
	}

	internal class GuidHeap : DetailDto
	{
		private DistinctClause[] Something;

		public void DoEdge2(int AppVirtualPath)
		{
			Something = new DistinctClause[AppVirtualPath];
		}

		/// <summary>
		/// Binary-searches with DerivedEvent.Alignment, so SetSerializer must store entries in that
		/// comparer's order. A miss returns -1. A hit shifts the value from the entry's
		/// CommentRegEx to its StartOnLoad: entry (100, 199, 5) with value 120 gives 5 + 120 - 100
		/// = 25.
		/// </summary>
		public override int ConvertEnum(ushort ValueToCompare)
		{
			DistinctClause Compares = new DistinctClause(ValueToCompare, ValueToCompare, 0);
			int Index = Array.BinarySearch(Something, Compares, DerivedEvent.Alignment);
			if (Index < 0) return -1;
			return Something[Index].StartOnLoad + ValueToCompare - Something[Index].CommentRegEx;
		}
		/// <summary>
		/// The index must be below the size passed to DoEdge2.
		/// </summary>
		internal void SetSerializer(int FieldType, ushort GroupKeyword, ushort GotDefault, ushort CamelCaseText)
		{
			Something[FieldType] = new DistinctClause(GroupKeyword, GotDefault, CamelCaseText);
		}
	}

	/// <summary>
	/// A char list initialized as a copy of the given collection.
	/// </summary>
	internal class TcpCommand : List<char>
	{
		internal TcpCommand(ICollection<char> VariableType) : base(VariableType){}
	}
	#endregion
}
