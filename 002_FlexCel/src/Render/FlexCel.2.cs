/*
 * Holds the small data types used while rendering charts. MyArray carries per-axis values, fonts
 * and options. EventsModule bundles a chart series, its points and options with two MyArray
 * instances. HeapBuffer is a two-int value key, and ModelBind is an int-keyed pane map that tracks
 * its largest key. DualConverter owns an image it disposes, and CanAssignArray sorts by its
 * double.
 */
using System;
using System.Collections.Generic;
namespace FlexCel.Render
{
	internal class MyArray
	{
		internal double ForceLogLevel;
		internal double StringEmpty;
		internal double GenDelimeters;
		internal double ByStream;
		internal bool ProgramEnd;
		internal bool MetaWriteRoles;
		internal bool LoadString;
		internal double LeftMargin;
		internal double IsClosed;
		internal bool EndtimeField;
		internal FlexCel.Core.TFlxChartFont InternalId;
		internal string RxPair;
		internal string FactoryLock;
		internal FlexCel.Core.TAxisLineOptions ChildTokens;
		internal FlexCel.Core.TAxisTickOptions Remote;
		internal FlexCel.Core.TAxisRangeOptions CapturedName;
		internal bool CatchScope;
		internal bool LineEnd;
		internal bool TheHarness;
		internal bool ReferenceId;
		internal OverridesFor MockContext;
		internal OverridesFor FinalSprites;
		internal OverridesFor CustomId;
		internal bool DebugDirectory;
		internal object[] Addition;
		internal FlexCel.Core.TDataLabel ResetSubCount;
		/// <summary>
		/// Only seven fields are set here; the rest keep their defaults (0, false, null) until
		/// assigned elsewhere. The sixth argument goes to LoadString and the seventh to
		/// MetaWriteRoles, which is the reverse of the declaration order.
		/// </summary>
		internal MyArray(double PhysicalPath, double RealmUrl, double InitialCatalog, double IsWin32, bool CopiedFiles, bool IndentChars, bool TraceEventType)
		{
			ForceLogLevel = PhysicalPath;
			StringEmpty = RealmUrl;
			GenDelimeters = InitialCatalog;
			ByStream = IsWin32;
			ProgramEnd = CopiedFiles;
			LoadString = IndentChars;
			MetaWriteRoles = TraceEventType;
		}
	}
	internal class EffectsActions : List<SqlDataContext>
	{
	}
	internal struct HeapBuffer
	{
		private int OtherEntries;
		private int ZeroTag;
		public HeapBuffer(int ViewPath, int InputType)
		{
			OtherEntries = ViewPath;
			ZeroTag = InputType;
		}

		/// <summary>
		/// Equality needs both ints to match, the same test the operators use. Any non-HeapBuffer
		/// argument, including null, gives false.
		/// </summary>
		public override bool Equals(object VariableType)
		{
			if (!(VariableType is HeapBuffer))
			{
				return false;
			}
			HeapBuffer other = (HeapBuffer)VariableType;
			return OtherEntries == other.OtherEntries && ZeroTag == other.ZeroTag;
		}

		public override int GetHashCode()
		{
			// Hashes both fields together, so values that are equal under Equals also hash alike.
			return FlexCel.Core.DockContainer.GetConventions(new int[]{OtherEntries, ZeroTag});
		}

		public static bool operator ==(HeapBuffer BuildNumber, HeapBuffer SnapshotAge)
		{
			return BuildNumber.OtherEntries == SnapshotAge.OtherEntries && BuildNumber.ZeroTag == SnapshotAge.ZeroTag;
		}

		public static bool operator !=(HeapBuffer BuildNumber, HeapBuffer SnapshotAge)
		{
			return !(BuildNumber == SnapshotAge);
		}
	}
	internal class ModelBind : Dictionary<int, DockedPane>
	{
		internal int CanSetText;
		/// <summary>
		/// This indexer hides the Dictionary indexer when reached through a ModelBind reference,
		/// and it returns null for a missing key instead of throwing.
		/// </summary>
		internal DockedPane this[int RawValues]
		{
			get
			{
				DockedPane pane;
				if (!TryGetValue(RawValues, out pane))
				{
					return null;
				}
				return pane;
			}
		}
		/// <summary>
		/// CanSetText is raised before Add runs, so a duplicate key still updates the maximum
		/// before Add throws. For example, adding keys 3 and then 1 leaves CanSetText at 3. Because
		/// it starts at 0, negative keys never change it.
		/// </summary>
		internal void PrintModifiers(int LocalVarToken, DockedPane NestingLevel)
		{
			if (LocalVarToken > CanSetText)
			{
				CanSetText = LocalVarToken;
			}
			Add(LocalVarToken, NestingLevel);
		}
	}
	internal class DualConverter : IDisposable
	{
		internal FlexCel.Core.TUIImage LocalityName;
		internal double CachedChunk;
		internal double TheModel;
		public void Dispose()
		{
			// The image is not cleared after disposal, so a second Dispose call reaches it again.
			if (LocalityName != null)
			{
				LocalityName.Dispose();
			}
			GC.SuppressFinalize(this);
		}
	}
	internal class ManyRegSym
	{
		internal FlexCel.Core.TPointF[] LogsDirectory;
		internal FlexCel.Core.TPointF[] TryBlock;
		internal FlexCel.Core.TPointF[] QueryString;
		internal FlexCel.Core.TPointF[] IgnoredType;
		internal bool[] AbandonMessage;
		internal bool[] PowerSaver;
		internal double MissingValue;
		internal FlexCel.Core.TChartDropBars HandCursor;
	}
	internal struct EventsModule
	{
		internal FlexCel.Core.ChartSeries BitwiseOrRole;
		internal FlexCel.Core.TPointF[] ZoomManually;
		internal FlexCel.Core.ChartSeriesOptions DbTransaction;
		internal MyArray Noconstruct;
		internal MyArray UserId;
		internal EventsModule(FlexCel.Core.ChartSeries TokenManager, FlexCel.Core.TPointF[] ADateTime, FlexCel.Core.ChartSeriesOptions Chunks, MyArray ElementNames, MyArray Responses)
		{
			BitwiseOrRole = TokenManager;
			ZoomManually = ADateTime;
			DbTransaction = Chunks;
			Noconstruct = ElementNames;
			UserId = Responses;
		}
	}
	internal struct CanAssignArray : IComparable
	{
		internal int BaseReader;
		internal double ConsumerLabel;
		internal CanAssignArray(int Explain, double TypeFormat)
		{
			BaseReader = Explain;
			ConsumerLabel = TypeFormat;
		}

		public int CompareTo(object CacheHits)
		{
			// Ordering uses ConsumerLabel only and ignores BaseReader, so (5, 2.0) sorts after (1,
			// 1.5). NaN sorts before every number. Any argument that is not a CanAssignArray
			// throws on the cast.
			return ConsumerLabel.CompareTo(((CanAssignArray)CacheHits).ConsumerLabel);
		}
	}
}
