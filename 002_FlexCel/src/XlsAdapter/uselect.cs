/*
 * Holds record types that read fixed byte layouts and write them back through a PutUserData
 * writer. LessCompiler reads a 4-byte value, a 16-bit word and a string from its buffer, then
 * writes them back in the same order under id 0x85, with MakeRequest and TestWriteByte giving the
 * matching sizes. FakeRequest<T> keeps a list of ShopperMap items that it sorts when needed,
 * searches by Repeatcount and writes up to a cap. Its Update3D computes the byte count that
 * CallReadValue writes for the same range. Unsubscribe reads 6-byte entries, while PropertyTarget
 * and OwinConstants only pass constructor data to their bases.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#region RelCells
namespace FlexCel.XlsAdapter
{
	#region LessCompiler
	internal class LessCompiler: OneRowTable
	{

		internal readonly string HresizeCursor;

		internal string PropertyMaps;
		internal ushort EnumNames;
		internal long Binary;

		/// <summary>
		/// Buffer layout: a 4-byte value at offset 0 into Binary, a 16-bit word at offset 4 into
		/// EnumNames, and a string from offset 6 into PropertyMaps.
		/// </summary>
		internal LessCompiler(int ReservedSeats, byte[] InputItems, TContinueRecord CryptoKey): base()
		{
			Binary = FakeRegistry.StartAttaching(InputItems, 0);
			EnumNames = (ushort)FakeRegistry.TestMapUInt16(InputItems, 4);
			long BildlineLength;
			BsonCreatorMap.BuildCommit(false, InputItems, 6, false, 0, out PropertyMaps, out BildlineLength);
		}

		internal LessCompiler(long QueueEndpoint, int Negotiate, string RootElement): base()
		{
			PropertyMaps = RootElement;
			EnumNames = (ushort)Negotiate;
			Binary = QueueEndpoint;
		}

		/// <summary>
		/// Binary starts at 0 here.
		/// </summary>
		internal LessCompiler(int MaxLines, String InvalidScheme, String ViewData): this(0, MaxLines, InvalidScheme)
		{
			HresizeCursor = ViewData;
		}

		internal LessCompiler(long EmailList, int Logging, String OhlohProject, String InputPolicy): this(EmailList, Logging, OhlohProject)
		{
			HresizeCursor = InputPolicy;
		}

		internal byte LuisServices
		{
			get {return (byte)EnumNames;}
			// Replaces only the low byte, so the high byte read by MapReduce is kept, e.g. 0x0102
			// set to 0x07 becomes 0x0107.
			set {EnumNames = (ushort)((EnumNames & 0xFF00) | value);}
		}

		private byte MapReduce
		{
			get {return (byte)(EnumNames >> 8);}
			set {EnumNames = (ushort)((EnumNames & 0XFF) | (value << 8));}
		}

		internal void EnsureVisible(long HasBody)
		{
			Binary = HasBody;
		}

		internal string IncludeLength 
		{
			get {return PropertyMaps;}
			set { PropertyMaps = value;}
		}

		internal override void SimpleLinq(PutUserData FillShape, AfterMapAction ParameterName, int ProgressColour)
		{
			// The string is encoded once to learn its length and fill the body, so the length in
			// the header matches the bytes written.
			StopHost Times = new StopHost(ImageActions.MovableWidth, PropertyMaps, null, false);
			var ForModification = new byte[Times.IsRLine()];
			Times.ProcessLine(ForModification, 0);

			// 6 covers the 4 bytes of Binary plus the 2 bytes of EnumNames that come before the
			// string bytes.
			FillShape.RaiseEvent(0x85, (ushort)(6 + ForModification.Length));
			byte[] BabyName = new byte[4];
			FakeRegistry.Test3655Case4(BabyName, 0, Binary);
			FillShape.RegisterMember(BabyName, BabyName.Length);
			FillShape.AddNamespace(EnumNames);
			FillShape.EnterBusy(ForModification, 0, ForModification.Length);
		}

		internal override void IsBaseType(LineEndingMode IntendedFiles, int NotNullOne, FakeEndpoint WriteState)
		{
			base.IsBaseType(IntendedFiles, NotNullOne, WriteState);
			// When the high byte of EnumNames is nonzero, nothing beyond the base data is marked.
			if (MapReduce != 0)	return;

			IntendedFiles.SetIsChecked(0x85);
			IntendedFiles.SetIsChecked(0);
			IntendedFiles.MarkLabel(IncludeLength);
		}

		internal long BlockCopyChars()
		{
			return Binary;
		}

		protected override OneRowTable SetExpandedSql(ServiceControl Property1)
		{
			// Copies all four fields, including the readonly HresizeCursor, through the
			// four-argument constructor.
			return new LessCompiler(Binary, EnumNames, PropertyMaps, HresizeCursor);
		}

		internal override int TestWriteByte()
		{
			// Adds 4 to the body size from MakeRequest, e.g. a 10-byte string gives 16 and then
			// 20.
			return MakeRequest() + 4;
		}

		internal override int MakeRequest()
		{
			return new StopHost(ImageActions.MovableWidth, PropertyMaps, null, false).IsRLine() + 4 + 2;
		}

		internal override int Repeatinterval
		{
			get { return 0x85;}
		}

	}
	#endregion

	#region PropertyTarget
	internal class PropertyTarget: GuidController
	{
		internal PropertyTarget(int ObjectsToParse, byte[] BehaviorType, TContinueRecord NodeValue): base(ObjectsToParse, BehaviorType, NodeValue) {}
	}
	#endregion

	#region Unsubscribe
	internal class Unsubscribe: GuidController
	{
		private const int HTBOTTOM = 6;
		internal Unsubscribe(int EraseSelection, byte[] AFloat, TContinueRecord Fragment): base(EraseSelection, AFloat, Fragment) {}

		#region Props
		internal int Easting
		{
			get {unchecked {return TestUnderflow(0);}}
		}
		#endregion

		/// <summary>
		/// Entries are 6 bytes each and start at offset 2, after the value read by Easting; entry 1
		/// reads offsets 8, 10 and 12.
		/// </summary>
		internal MemoryResponse FetchDBRef(int ItemChanging)
		{
			return new MemoryResponse(
				TestUnderflow(2 + ItemChanging * HTBOTTOM),
				TestUnderflow(4 + ItemChanging * HTBOTTOM),
				TestUnderflow(6 + ItemChanging * HTBOTTOM),
				true,
				false);
		}

		internal int WithOverrides(int Lowercase)
		{
			// Returns the same value as the first field that FetchDBRef reads for this entry.
			return TestUnderflow(2 + Lowercase * 6);
		}


	}
	#endregion

	#region FakeRequest<T>
	internal abstract class FakeRequest<T>: SharpGridView where T: ShopperMap
	{
		/// <summary>
		/// Cap on how many items are written; counts above it are trimmed or reported.
		/// </summary>
		protected int StateText;
		protected int BaseMockUriSsl;
		/// <summary>
		/// True while ApiPath is known to be sorted. Any indexed set clears it, so ReadOperator
		/// sorts again before searching.
		/// </summary>
		protected bool GetByOID;
		protected T IsProtocol; //Just to not create it when reading numbers. Don't store data here.
		/// <summary>
		/// Items are read and written by index. Sorting reorders them in place.
		/// </summary>
		protected List<T> ApiPath;

		public abstract void TestLessThan(int HasContent, int ParentControl, int InitString, bool Extent);

		#region Shared
		internal FakeRequest(int Notnull)
		{
			StateText = Notnull;
			GetByOID = false;
			ApiPath = new List<T>();
		}

		protected void DeleteImpl(T UsingToken, int Favicon)
		{
			ApiPath[Favicon] = UsingToken;
			GetByOID = false;
		}

		internal T this[int IsWriteable]
		{
			get {return ApiPath[IsWriteable];}
			set {DeleteImpl(value, IsWriteable);}
		}


		public ShopperMap ForProperty(int ReturnToken)
		{
			return ApiPath[ReturnToken];
		}

		public int FormatCommas()
		{
			return ApiPath.Count;
		}

		/// <summary>
		/// Number of items that can be written, e.g. 12 items with a cap of 10 gives 10.
		/// </summary>
		public int AmIHealthyFork()
		{
			return Math.Min(ApiPath.Count, StateText);
		}

		public bool WithModel()
		{
			return ApiPath.Count > StateText;
		}


		internal void PrintIntOctHex()
		{
			ApiPath.Clear();
		}

		#endregion

		internal void FindVariable()
		{
			ApiPath.Sort();
			GetByOID = true;
		}

		internal bool ReadOperator(int PictureUrl, out int NewEventStatus)
		{
			if (!GetByOID) FindVariable();
			IsProtocol.Repeatcount = PictureUrl;
			// A null comparer makes BinarySearch use the default comparer for T, so the result
			// depends on how T compares itself.
			NewEventStatus = ApiPath.BinarySearch(0, ApiPath.Count, IsProtocol, null); //Beware if T <> Row
			bool Result = NewEventStatus >= 0;
			// When the key is missing, the complement is the insertion point: with keys 2, 5, 9,
			// searching 6 returns ~2, which gives 2 and false.
			if (NewEventStatus < 0) NewEventStatus = ~NewEventStatus;
			return Result;
		}

		private void RunStep1(PutUserData ToolLayer, AfterMapAction SourceVersion, int MaxRedirects, int OnMissing)
		{
			// Writes nothing for an empty range, the same case in which AppendRow reports 0 bytes.
			if (OnMissing <= 0) return;
			FindVariable();
			int IpTagValue = OnMissing;
			// Sorts first so items go out in order. The size is a 2-byte count plus CalculatedSize
			// bytes for each item, from index MaxRedirects onward.
			ToolLayer.RaiseEvent((ushort)BaseMockUriSsl, (ushort)(2 + OnMissing * ShopperMap.CalculatedSize));
			ToolLayer.AddNamespace((ushort)IpTagValue);
			for (int I = MaxRedirects; I < MaxRedirects + OnMissing; I++)
			{
				ToolLayer.PopContext(ApiPath[I].TestIsString(), ShopperMap.CalculatedSize);
			}
		}

		protected virtual void HeaderMotion(TXlsCellRange PrivateData, ref int Uptime, ref int HtmlAttributes)
		{
			FindVariable();
			// The base version sets the start to -1 and leaves the end at the caller's value. With
			// the 0 that the callers pass, RunStep1 writes nothing unless an override fills both.
			Uptime = -1;
		}

		internal static long AppendRow(int IgnoreAreaUrl)
		{
			if (IgnoreAreaUrl == 0) return 0;
			// 6 is the same 2-byte count that RunStep1 counts in its size, plus 4 more bytes, e.g.
			// 3 items give 6 + 3 * CalculatedSize.
			return 6 + IgnoreAreaUrl * ShopperMap.CalculatedSize;
		}

		internal void CallReadValue(PutUserData OnlyFor, AfterMapAction ReduceFunction, TXlsCellRange OutputFiles)
		{
			// A null range writes the whole list up to the cap. Otherwise the range is taken from
			// HeaderMotion.
			if (OutputFiles == null) {GetWriter(OnlyFor, ReduceFunction); return;}
			WriteIntFixed(OnlyFor, ReduceFunction, OutputFiles);
		}

		internal void GetWriter(PutUserData SubjectFormat, AfterMapAction PathResolver)
		{
			if (FormatCommas() > StateText) 
			{
				if (PathResolver.LogOnText)
					InputArg.TransformUri(XlsErr.ErrTooManyPageBreaks);
				if (FlexCelTrace.Enabled)
					FlexCelTrace.ComputeSum(new TXlsTooManyPageBreaksError(InputArg.ChangeLinePart(XlsErr.ErrTooManyPageBreaks),SubjectFormat.KeysAsRegexs));
			}
		
			// At most StateText items are written even when the list is longer.
			RunStep1(SubjectFormat, PathResolver, 0, AmIHealthyFork());
		}

		internal void WriteIntFixed(PutUserData NumPages, AfterMapAction DataSize, TXlsCellRange Checkout)
		{
			int First = 0;
			int Last = 0;
			HeaderMotion(Checkout, ref First, ref Last);
			if (Last > StateText)
			{
				if (DataSize.LogOnText)
					InputArg.TransformUri(XlsErr.ErrTooManyPageBreaks);
				else
					Last = StateText;
				if (FlexCelTrace.Enabled)
					FlexCelTrace.ComputeSum(new TXlsTooManyPageBreaksError(InputArg.ChangeLinePart(XlsErr.ErrTooManyPageBreaks),NumPages.KeysAsRegexs));
			}
		
			RunStep1(NumPages, DataSize, First, Last);
		}

		internal long Update3D(TXlsCellRange TestCollection)
		{
			// Mirrors CallReadValue so the reported size matches the bytes written for the same
			// range.
			if (TestCollection == null) return IsBaseEvent();
			return GetLastError(TestCollection);
		}

		internal long IsBaseEvent()
		{
			return AppendRow(AmIHealthyFork());
		}

		internal long GetLastError(TXlsCellRange SendCallbacks)
		{
			int First = 0;
			int Last = 0;
			HeaderMotion(SendCallbacks, ref First, ref Last);
			if (Last > StateText)
				Last = StateText;

			return AppendRow(Last);
		}
	}


	#endregion

	#region OwinConstants
	internal class OwinConstants: NullDispatcher
	{
		internal OwinConstants(int HasDynamic, byte[] HasFixedSize, TContinueRecord ZipCode): base(HasDynamic, HasFixedSize, ZipCode) {}
		/// <summary>
		/// Passes 18 with a zeroed two-byte buffer and no continue record.
		/// </summary>
		internal OwinConstants(): base(18, new byte[2], null) {}
		internal OwinConstants(bool Param2): this()	{NotFor = Param2;}
	}
	#endregion

}
#endregion
