/*
 * Holds helpers for PDF output. MongoException writes a graphics-state object, a name reference to
 * it and a use of it in a content stream; when mask data is present it also writes a luminosity
 * soft-mask dictionary and a form XObject holding that data. MongoException and SimpleTrigger
 * implement IComparable, so lists of them, such as BuilderContext, can be sorted. FieldExpr scales
 * four integers into a space-separated string, and MedianEffect maps two flag bits to a font
 * style. ResponseStatus stores a byte buffer as 65536-byte chunks and reads, copies and writes
 * ranges through one chunk-walking helper.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;
 
namespace FlexCel.Pdf
{
	internal class MongoException: IComparable
	{
		/// <summary>
		/// Number appended to the GStatePrefix token to form VersionString, the name this state is
		/// referenced by.
		/// </summary>
		private readonly int MaxWorkingSet;
		/// <summary>
		/// Object number of the state object; zero or less means it is not yet assigned, and
		/// GetWindowText fills it on first use.
		/// </summary>
		private int SysInfo;
		/// <summary>
		/// InputVariables holds the mask content data and decides whether the mask and form are
		/// written; CraPortTextBox, when set, produces the form's resource text.
		/// </summary>
		private AllocStatus LiveQueue;

		private readonly TPdfToken PropertyAccess;
		private readonly string BlockedJobs;
		/// <summary>
		/// Object number of the mask form, taken in CtorGoodXri and reused by OnSizeMotion.
		/// </summary>
		private int GreenLevels;
		/// <summary>
		/// Value on a 0-255 scale, written as a fraction of 255 and used as the first sort key.
		/// </summary>
		private readonly int HttpEndPoint;

		public MongoException(int ShouldBeMapped, int ScopeOption, TPdfToken IsRunning, AllocStatus FontWeight, string IsAtSafePoint) 
		{
			MaxWorkingSet = ShouldBeMapped; HttpEndPoint = ScopeOption;
			PropertyAccess = IsRunning; LiveQueue = FontWeight; BlockedJobs = IsAtSafePoint;
		}
		public void Substitute7(AsyncAction DateProperty)
		{
			// Writes the state's name followed by the Commandgs token.
			Detail.Test3x1(DateProperty, VersionString + " " + TPdfTokens.GetString(TPdfToken.Commandgs));
		}
		public void GetWindowText(AsyncAction AnotherId, Return BlobName)
		{
			Detail.ParseAliasList(AnotherId, VersionString + " ");
			// The object number is fetched only once, so every reference points to the same
			// object. CtorGoodXri does not fetch it, so it relies on a reference having been
			// written here first.
			if (SysInfo <= 0)
			{
				SysInfo = BlobName.TryGet();
			}

			FadeInFunction.InvalidateAll(AnotherId, SysInfo);
		}

		public string VersionString
		{
			get {return TPdfTokens.GetString(TPdfToken.GStatePrefix) + MaxWorkingSet.ToString(CultureInfo.InvariantCulture);}
		}

		public void CtorGoodXri(AsyncAction ReleaseNotes, Return CopyFrom)
		{
			FadeInFunction.Unprocessed(CopyFrom, ReleaseNotes, SysInfo);

			DateAuto.GetUserState(ReleaseNotes);
			DateAuto.WriteIntPtr(ReleaseNotes, TPdfToken.TypeName, TPdfToken.ExtGStateName);
			// Example: HttpEndPoint 255 gives 1.0, 128 gives about 0.502 and 0 gives 0.
			DateAuto.Current(ReleaseNotes, PropertyAccess, HmacAlgorithms.GetRank(HttpEndPoint/255d));
			// The mask dictionary is written only when there is mask data; the same check at the
			// end decides whether the form it points to is written.
			if (LiveQueue.InputVariables != null)
			{
				// Takes the form's object number now, so the G entry can reference it before
				// OnSizeMotion writes the form itself.
				GreenLevels = CopyFrom.TryGet();
				Detail.Test3x1(ReleaseNotes, TPdfTokens.GetString(TPdfToken.SMaskName));
				{
					DateAuto.GetUserState(ReleaseNotes);
					DateAuto.WriteIntPtr(ReleaseNotes, TPdfToken.TypeName, TPdfToken.MaskName);
					DateAuto.WriteIntPtr(ReleaseNotes, TPdfToken.SName, TPdfToken.LuminosityName);
					Detail.ParseAliasList(ReleaseNotes, TPdfTokens.GetString(TPdfToken.GName) + " ");
					FadeInFunction.InvalidateAll(ReleaseNotes, GreenLevels);
					DateAuto.NestedGenerics(ReleaseNotes);
				}
			}

			DateAuto.NestedGenerics(ReleaseNotes);
			FadeInFunction.PutAsString(ReleaseNotes);

			if (LiveQueue.InputVariables != null)
			{
				// Runs only after PutAsString closes the state object, since OnSizeMotion opens
				// its own object.
				OnSizeMotion(ReleaseNotes, CopyFrom);
			}
		}

		/// <summary>
		/// Writes the form numbered GreenLevels: a dictionary with the data length, type, subtype,
		/// bounding box and a gray transparency group, then the mask data between the two
		/// ArrayComparer calls. Needs non-null InputVariables and the GreenLevels set by
		/// CtorGoodXri.
		/// </summary>
		public void OnSizeMotion(AsyncAction PresetBorder, Return UniqueID)
		{
			FadeInFunction.Unprocessed(UniqueID, PresetBorder, GreenLevels);

			DateAuto.GetUserState(PresetBorder);
			DateAuto.Detect(PresetBorder, TPdfToken.LengthName, LiveQueue.InputVariables.Length);
			DateAuto.WriteIntPtr(PresetBorder, TPdfToken.TypeName, TPdfToken.XObjectName);
			DateAuto.WriteIntPtr(PresetBorder, TPdfToken.SubtypeName, TPdfToken.FormName);
			DateAuto.Current(PresetBorder, TPdfToken.BBoxName, BlockedJobs);
			Detail.Test3x1(PresetBorder, TPdfTokens.GetString(TPdfToken.GroupName));
			{
				DateAuto.GetUserState(PresetBorder);
				DateAuto.WriteIntPtr(PresetBorder, TPdfToken.CSName,TPdfToken.DeviceGrayName);
				DateAuto.WriteIntPtr(PresetBorder, TPdfToken.SName, TPdfToken.TransparencyName);
				DateAuto.NestedGenerics(PresetBorder);
			}

			// The Resources entry is written only when a callback is set; its text comes from the
			// callback, which receives the same writer and number source.
			if (LiveQueue.CraPortTextBox != null)
			{
				
				Detail.Test3x1(PresetBorder, TPdfTokens.GetString(TPdfToken.ResourcesName));
				{
					DateAuto.GetUserState(PresetBorder);
					Detail.ParseAliasList(PresetBorder, LiveQueue.CraPortTextBox(PresetBorder, UniqueID));
					DateAuto.NestedGenerics(PresetBorder);
				}

			}
			DateAuto.NestedGenerics(PresetBorder);
			ArrayComparer.ReportMatch(PresetBorder);

			Detail.ParseAliasList(PresetBorder, LiveQueue.InputVariables);
			ArrayComparer.TestIsEmpty(PresetBorder);

			FadeInFunction.PutAsString(PresetBorder);
		}

		/// <summary>
		/// Sorts by the value given as ScopeOption, then by token, then ordinally by the mask data and the bounding box,
		/// so the output order does not depend on insertion order. A non-MongoException always
		/// sorts first.
		/// </summary>
		public int CompareTo(object NumberToReturn)
		{
			var DataBoard = NumberToReturn as MongoException;
			if (DataBoard == null)
			{
				return -1;
			}
	
			// SysInfo and GreenLevels are not compared, so two states that differ only in object
			// numbers compare equal.
			int Result = HttpEndPoint.CompareTo(DataBoard.HttpEndPoint);
			if (Result != 0)
			{
				return Result;
			}

			Result = ((int)PropertyAccess).CompareTo((int)DataBoard.PropertyAccess);
			if (Result != 0)
			{
				return Result;
			}

			// String.Compare sorts a null mask string before any non-null one.
			Result = String.Compare(LiveQueue.InputVariables, DataBoard.LiveQueue.InputVariables, StringComparison.Ordinal);
			if (Result != 0)
			{
				return Result;
			}

			Result = String.Compare(BlockedJobs, DataBoard.BlockedJobs, StringComparison.Ordinal);
			if (Result != 0)
			{
				return Result;
			}

			return 0;
		}
	}

	internal struct MedianEffect
	{
		public string[] Route;
		public int Manager;

		public MedianEffect(string[] InstanceId, int OwnerType)
		{
			Route = InstanceId;
			Manager = OwnerType;
		}

		internal static TUIFontStyle DetectNetFx(int AccountKey)
		{
			TUIFontStyle Style = TUIFontStyle.Regular;
			// Example: 0x40040 sets both bits and gives Bold | Italic; 0 gives Regular.
			if ((AccountKey & 0x40000) != 0) Style |= TUIFontStyle.Bold;
			if ((AccountKey & 0x40) != 0) Style |= TUIFontStyle.Italic;
			return Style;
		}
	}

	/// <summary>
	/// Sorts only by ThreadAgnostic, so entries with equal ThreadAgnostic compare equal whatever
	/// their other four fields hold, and List.Sort may leave them in any order.
	/// </summary>
	internal class SimpleTrigger: IComparable
	{

		internal uint SymrecStream;
		internal uint ThreadAgnostic;
		internal uint StartColumnKey;
		internal uint History;
		internal uint TypeofGenList;

		internal SimpleTrigger(uint AllowsAmount, uint CatchType, uint ResourceFiles, uint IsCovariant, uint Collections)
		{
			SymrecStream = AllowsAmount;
			ThreadAgnostic = CatchType;
			StartColumnKey = ResourceFiles;
			History = IsCovariant;
			TypeofGenList = Collections;
		}

		public int CompareTo(object SpaRoom12)
		{
			var AdminAuditLogs = SpaRoom12 as SimpleTrigger;
			if (AdminAuditLogs == null)
			{
				return -1;
			}
			
			return ThreadAgnostic.CompareTo(AdminAuditLogs.ThreadAgnostic);
		}
	}

	/// <summary>
	/// A list of SimpleTrigger; its Sort uses SimpleTrigger.CompareTo.
	/// </summary>
	internal sealed class BuilderContext: List<SimpleTrigger>
	{
	}

	internal struct FieldExpr
	{
		internal int MathContextVar;
		internal int TableCount;
		internal int DialogId;
		internal int LineInput;

		/// <summary>
		/// The arguments are stored in the order MathContextVar, TableCount, DialogId, LineInput,
		/// which is also the order ShouldBe prints them in.
		/// </summary>
		internal FieldExpr(int CanonicalUrl, int LeftMost, int SubFlowMode, int YieldReturn)
		{
			MathContextVar = CanonicalUrl;
			DialogId = SubFlowMode;
			TableCount = LeftMost;
			LineInput = YieldReturn;
		}

		/// <summary>
		/// Scales each value by 1000 / Customer in double math and truncates toward zero. Example:
		/// 500, -250, 1000, 0 with Customer 2048 give "244 -122 488 0".
		/// </summary>
		internal String ShouldBe(int Customer)
		{
			return (((int)(MathContextVar * 1000.0 / Customer)).ToString(CultureInfo.InvariantCulture)
				+ " " + ((int)(TableCount * 1000.0 / Customer)).ToString(CultureInfo.InvariantCulture)
				+ " " + ((int)(DialogId * 1000.0 / Customer)).ToString(CultureInfo.InvariantCulture)
				+ " " + ((int)(LineInput * 1000.0 / Customer)).ToString(CultureInfo.InvariantCulture));
		}
	}

	/// <summary>
	/// Byte buffer split into chunks of ToAs2Pattern bytes; every chunk but the last is full, and
	/// the last holds the remainder.
	/// </summary>
	internal struct ResponseStatus
	{
		public const int ToAs2Pattern = 65536;
		private readonly int InheritedMaps;
		private readonly byte[][] Dialect;

		public ResponseStatus(int SystemCore)
		{
			InheritedMaps = SystemCore;
			// Example: 65537 bytes give 2 chunks, the last holding 1 byte; exactly 65536 gives one
			// full chunk; 0 gives one empty chunk, because -1 / 65536 is 0 in integer division and
			// (-1 % 65536) + 1 is 0.
			Dialect = new byte[WriteRID(SystemCore)][];
			for (int ServiceAccount = 0; ServiceAccount < Dialect.Length - 1; ServiceAccount++)
				Dialect[ServiceAccount] = new byte[ToAs2Pattern];
			Dialect[Dialect.Length - 1] = new byte[((SystemCore - 1) % ToAs2Pattern) + 1];
		}

		public ResponseStatus(byte[] InitialValue)
			: this(InitialValue.Length)
		{
			// Copies each full chunk from its offset in the flat array, then copies the remainder
			// into the last chunk.
			for (int ServiceAccount = 0; ServiceAccount < Dialect.Length - 1; ServiceAccount++)
				Array.Copy(InitialValue, ToAs2Pattern * ServiceAccount, Dialect[ServiceAccount], 0, ToAs2Pattern);
			Array.Copy(InitialValue, ToAs2Pattern * (Dialect.Length - 1), Dialect[Dialect.Length - 1], 0, Dialect[Dialect.Length - 1].Length);
		}


		private static int WriteRID(int WhileToken)
		{
			return ((WhileToken - 1) / ToAs2Pattern) + 1;
		}

		public long NumJobsFired
		{
			get {return InheritedMaps;}
		}

		public byte this[long AssemblyId]
		{
			get
			{
				// Example: index 70000 reads chunk 1 at offset 4464.
				return Dialect[AssemblyId / ToAs2Pattern][AssemblyId % ToAs2Pattern];
			}
		}

		/// <summary>
		/// Passes only the first chunk, from offset 0, for FlyWeight bytes; Indenting below
		/// likewise looks only at the start of the first chunk.
		/// </summary>
		internal void SessionStarted(Stream AnythingElse, int FlyWeight)
		{
			VBLanguage.OffsetToString(AnythingElse, Dialect[0], 0, FlyWeight);
		}

		internal bool Indenting(byte[] StatusLine)
		{
			return LATextReader.RudeAbort(StatusLine, Dialect[0], 0);
		}

		/// <summary>
		/// Decodes FullUrl bytes starting at MaxVersion as big-endian UTF-16. It decodes in place
		/// when the range fits in one chunk; otherwise it copies the bytes into a temporary array
		/// first. Example: MaxVersion 65530 and FullUrl 10 copy 6 bytes from chunk 0 and 4 from
		/// chunk 1.
		/// </summary>
		public string PageData(int MaxVersion, int FullUrl)
		{
			int FetchLink = MaxVersion / ToAs2Pattern;
			int EventMinute = MaxVersion % ToAs2Pattern;

			if (EventMinute + FullUrl <= Dialect[FetchLink].Length)
			{
				return Encoding.BigEndianUnicode.GetString(Dialect[FetchLink], EventMinute, FullUrl);
			}

			byte[] AwardTransaction = new byte[FullUrl];
			GetLog(AwardTransaction, MaxVersion, 0, FullUrl);
			return Encoding.BigEndianUnicode.GetString(AwardTransaction, 0, AwardTransaction.Length);
		}

		/// <summary>
		/// Copies LastSegment bytes from buffer position InpcProperty into IsVisible; each piece
		/// lands at CheckpointData plus the bytes already copied.
		/// </summary>
		private void GetLog(byte[] IsVisible, int InpcProperty, int CheckpointData, int LastSegment)
		{
			HandleEsc(InpcProperty, LastSegment, (byte[] AcceptUrl, int StateReason, int Foreground, int VisualTop) =>
			{
				Array.Copy(AcceptUrl, StateReason, IsVisible, Foreground + CheckpointData, VisualTop);
			});
		}

		/// <summary>
		/// Fills the range [0, Boolean2) of this buffer from PropInt, starting at InSendBytes there,
		/// one chunk piece at a time.
		/// </summary>
		internal void CacheFileInfo(ResponseStatus PropInt, int InSendBytes, int Boolean2)
		{
			HandleEsc(0, Boolean2, (byte[] ChildrenTokens, int FetchResponse, int Session, int Answer) =>
			{
				// Session is this piece's offset within the range, so adding it to InSendBytes
				// keeps the source position in step even when the two buffers' chunk boundaries
				// fall at different places.
				PropInt.GetLog(ChildrenTokens, InSendBytes + Session, FetchResponse, Answer);
			});
		}

		/// <summary>
		/// Sends the range [NameTable, NameTable + SomeField2) to VBLanguage.OffsetToString, one
		/// chunk piece at a time.
		/// </summary>
		internal void ParseScript(Stream SizeLimit, int NameTable, int SomeField2)
		{
			HandleEsc(NameTable, SomeField2, (byte[] ChildrenTokens, int FetchResponse, int Session, int Answer) =>
			{
				VBLanguage.OffsetToString(SizeLimit, ChildrenTokens, FetchResponse, Answer);
			});
		}

		/// <summary>
		/// Writes the range [EventMinute, EventMinute + Splorg) to the stream unchanged, with one
		/// Write call per chunk piece.
		/// </summary>
		internal void AddPoint(Stream CallLocation, int EventMinute, int Splorg)
		{
			HandleEsc(EventMinute, Splorg, (byte[] MaximumItems, int ServicePoint, int IsUserDefined, int Separator) =>
			{
				CallLocation.Write(MaximumItems, ServicePoint, Separator);
			});
		}

		/// <summary>
		/// Walks AsString bytes from ProductName. For each chunk touched it calls RetentionDays
		/// with the chunk, the start offset in it, the bytes already handled and the piece length.
		/// Only the first piece can start mid-chunk. Example: start 65530 and length 10 give (chunk
		/// 0, 65530, 0, 6) then (chunk 1, 0, 6, 4); length 0 makes no call.
		/// </summary>
		private void HandleEsc(int ProductName, int AsString, Action<byte[], int, int, int> RetentionDays)
		{
			int LocalAssemblies = AsString;
			int ResultType = ProductName / ToAs2Pattern;
			int HtmlElem = ProductName % ToAs2Pattern;
			int AssignShipmentId = 0;
			while (LocalAssemblies > 0)
			{
				int PhysAddress2 = Math.Min(LocalAssemblies, Dialect[ResultType].Length - HtmlElem);
				RetentionDays(Dialect[ResultType], HtmlElem, AssignShipmentId, PhysAddress2);

				AssignShipmentId += PhysAddress2;
				HtmlElem = 0;
				ResultType++;
				LocalAssemblies -= PhysAddress2;
			}
		}

		/// <summary>
		/// Hands each chunk to the callback in order; the last chunk may be shorter than
		/// ToAs2Pattern.
		/// </summary>
		internal void AtomDollar3(Action<byte[]> SomeStrings)
		{
			for (int CaptureUri = 0; CaptureUri < Dialect.Length; CaptureUri++)
				SomeStrings(Dialect[CaptureUri]);
		}
	}
}
