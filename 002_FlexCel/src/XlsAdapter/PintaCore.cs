/*
 * Defines value records that store, convert and write a cell's value: an empty record, a
 * Boolean-or-error record, and a number record packed into one int. Two BaseJob iterators step
 * through fixed-size entries in a byte array with an AnimationTimer counter. Each ReverseString
 * call reads the current entry, yields a NancyContext and advances the counter. One iterator
 * yields the shared RouteAttribute instance; the other rebuilds a byte layout for ObjectCreator.
 * HttpResponse wraps any StopHost and substitutes its own stored int when writing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#pragma warning disable 1591

	/// <summary>
	/// Holds two sections that must both be set before either size query runs.
	/// </summary>
	internal abstract class PintaCore
	{
		#region Privates
		private HostLogger fBaseWorkbook;
		private AzureAdOptions fSst;

		#endregion
		internal HostLogger LabeledLatLngs
		{
			get { return fBaseWorkbook; }
			set { fBaseWorkbook = value; }
		}

		internal AzureAdOptions CanShutdown
		{
			get { return fSst; }
			set { fSst = value; }
		}
		/// <summary>
		/// Written through HasAttribute rather than set directly.
		/// </summary>
		internal ThreadScope PtMinTrackSize;

		/// <summary>
		/// The arguments are ignored; the result is the two sections' WhenLoop values added under
		/// checked arithmetic, so an overflow throws instead of wrapping.
		/// </summary>
		internal virtual long GetFlags(GROUP_AFFINITY ExtnLength, bool GroupByProperties)
		{
			if (CanShutdown == null || LabeledLatLngs == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

			return checked(CanShutdown.WhenLoop() + LabeledLatLngs.WhenLoop());
		}

		internal virtual long GetContents(int TitleObject, TXlsCellRange Responses, GROUP_AFFINITY Computers, bool SkipChildren)
		{
			if (CanShutdown == null || LabeledLatLngs == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

			return checked(CanShutdown.WhenLoop() + LabeledLatLngs.WhenLoop());
		}

        internal abstract void FindByCode(EnableAll UnitySet, HostLogger ToMD5);
        internal abstract void ItemEqual3(PlainStylizer ReportSearch, ProdTypeB FromCopy);
        internal abstract void GetServer(PlainStylizer StatelessEntries, ProdTypeB DtoAssemblies, int MemberKey, TXlsCellRange NoticeTitle);
        internal abstract void RemoveMapFor(BlobHeapBuffer ClientRequests, MyArray CrossHost);

        internal void HasAttribute(Customer ExportHandlers)
        {
            // Passed by ref so the static helper can assign the field itself.
            ThreadScope.CtorNullType(ref PtMinTrackSize, ExportHandlers);
        }
	}

	/// <summary>
	/// Has no per-instance state, so one shared instance (ModuleName) serves every use and the
	/// constructor is private.
	/// </summary>
	internal sealed class RouteAttribute : StopHost
	{
		public static RouteAttribute ModuleName = new RouteAttribute();

		private RouteAttribute() { }

		internal override int Collation
		{
			get { return 513; }
		}

		internal override byte ProcessEndRead() { return 1; }


		internal override double CanInsert(out TCellType BindableWidth, out TFlxFormulaErrorValue RouteIterator)
		{
			BindableWidth = TCellType.Empty;
			// 255 is the error output on every non-error path in this file.
			RouteIterator = (TFlxFormulaErrorValue)255;
			return 0;
		}

		internal override void JValueEquals(PlainStylizer DataType, ProdTypeB YadisLocation, int NestedStruct, int BodyEnd, int TabStrip, int INCREASING)
		{
            // Packs the two ints as 16-bit halves: NestedStruct 3 and BodyEnd 5 give 0x00050003.
            DataType.InitAttributes(190, (ushort)(INCREASING - BiffHeaderRec.DataSize)); // rt nr
			DataType.ParseLong((ushort)NestedStruct + (((uint)(ushort)BodyEnd) << 16));
			DataType.MakeUsingScope(YadisLocation.GetRouteValues(TabStrip));
		}
		internal override void ApplyBase(PlainStylizer NewStartDate, int DeltaSinceLast, ProdTypeB ReturnToUrl)
		{
			NewStartDate.MakeUsingScope(ReturnToUrl.GetRouteValues(DeltaSinceLast));
		}
		internal override void HeaderCulture(PlainStylizer ListName, int DateTimeValue, int MoreOptions, ProdTypeB ToolLayer)
		{
			OpenIdStrings.AddTaskAsync(DateTimeValue);
			ListName.MakeUsingScope(ToolLayer.GetRouteValues(MoreOptions));
			// The checked cast throws if DateTimeValue is outside 0..65535 rather than writing
			// truncated bits.
			ListName.MakeUsingScope(checked((ushort)DateTimeValue));
		}

		internal override void GetIdAsync(PlainStylizer Checkout, ProdTypeB EndKey, int Bodies)
		{
            //Do nothing
		}

		internal override int TryAddArity()
		{
			return WhenLoop();
		}

		internal override int TestTwoMaxKeys()
		{
			return 2;
		}

		internal override int GetChunkFor()
		{
			return BiffHeaderRec.DataSize;
		}

		internal override void Logical4(MethodInput RichStatus, int WriterSettings, MasterWithList InitCount, ArrayWrapper SASToken)
		{
			//Do nothing
		}

		protected override Shortie MovePrevious(MvxImageCache TextLength)
		{
			// Returns itself because there is no state to copy.
			return this;
		}
	}

	/// <summary>
	/// Represents a Boolean or error value cell.
	/// </summary>
	internal sealed class SparkleKeys : StopHost
	{
		/// <summary>
		/// Holds the Boolean (0 or 1) or the error code, depending on UsedBytes.
		/// </summary>
		internal byte NeverFloating;
		/// <summary>
		/// Zero means Boolean; any other value means error.
		/// </summary>
		internal byte UsedBytes;

		internal SparkleKeys(byte[] DocComment)
		{
            NeverFloating = DocComment[6]; //bool or error value
            UsedBytes = DocComment[7]; //flag if is error value.
		}

		internal SparkleKeys(bool RequestGender)
		{
			UsedBytes = 0;
			if (RequestGender) NeverFloating = 1;
			else NeverFloating = 0;
		}

		internal SparkleKeys(TFlxFormulaErrorValue StatusBarText)
		{
			UsedBytes = 1;
			NeverFloating = checked((byte)StatusBarText);
		}

		internal  SparkleKeys(byte OfficeLocation , byte SnapshotTime)
		{
			NeverFloating= OfficeLocation;
			UsedBytes = SnapshotTime;
		}
	
	
		internal override int Collation
		{
			get { return 517;}
		}

		internal override byte ProcessEndRead()
		{
			return 5;
		}

		/// <summary>
		/// Maps a stored code to an error value. With HttpOnly false, codes of 48 or more become
		/// ErrValue. Codes not defined in the enum become ErrNA. Example: code 60 with false gives
		/// ErrValue, but with true gives ErrNA unless 60 is defined.
		/// </summary>
		private static TFlxFormulaErrorValue InitObj3(int MoveTimeSpan, bool HttpOnly)
		{
			if (!HttpOnly && MoveTimeSpan >= 48)return TFlxFormulaErrorValue.ErrValue;
			if (!FlexCel.Core.KVPair.EnumIsDefined((TFlxFormulaErrorValue)MoveTimeSpan)) return TFlxFormulaErrorValue.ErrNA;

			return (TFlxFormulaErrorValue)MoveTimeSpan;
		}
	
		internal override object ToDecimal(TChartFontIndexRecord SourceTypes, ref ProductsModule IsNotNull)
		{
			if (UsedBytes == 0)
			{
				//Boolean.
				if (NeverFloating == 0) return false;
				else return true;
			}
			else
			{
				return InitObj3(NeverFloating, true);
			}
		}
	
		internal override double CanInsert(out TCellType DateRangeType, out TFlxFormulaErrorValue CallLocation)
		{
			if (UsedBytes != 0)
			{
				CallLocation = InitObj3(NeverFloating, true);
				DateRangeType = TCellType.Error;
				return 0;
			}
			else
			{
				CallLocation = (TFlxFormulaErrorValue)255;
				DateRangeType = TCellType.Bool;
				if (NeverFloating == 0) return 0;
				else return 1;
			}
		}


		protected override Shortie MovePrevious(MvxImageCache HasInput)
		{
			// The base class creates the copy; only this type's two fields are set on it.
			SparkleKeys Result = (SparkleKeys)base.MovePrevious(HasInput);
			Result.UsedBytes = UsedBytes;
			Result.NeverFloating = NeverFloating;
			return Result;
		}


		internal  override void GetIdAsync(PlainStylizer Regular, ProdTypeB WriteRole, int LastSegment)
		{
            // Writes the two value bytes, replacing codes of 48 or more with 15.
            byte[] Temp = new byte[2] { NeverFloating >= 48? (byte)15: NeverFloating, UsedBytes }; //48 assures forward compatibility.
			Regular.GetLastLine2(Temp, 2);
		}


		internal override void ResetContext(BlobHeapBuffer RemovePrefix, int IsPolymorphic, MyArray PointerAddress)
		{
            byte[] Temp = new byte[2] { NeverFloating >= 48 ? (byte)15 : NeverFloating, UsedBytes }; //48 assures forward compatibility.
			RemovePrefix.SplitFullName(Temp, 0, 2);
		}


		internal override int InvokeCompiler()
		{
			// Adds the two value bytes to the base size.
			return checked(base.InvokeCompiler() + 2);
		}
	
		internal override void Logical4(MethodInput PointerRank, int LastEvent, MasterWithList CurrentPalette, ArrayWrapper TimeAcquiring)
		{
			if (UsedBytes == 0)
			{
				PointerRank.CopyTo("t", "b"); //No localize
				PointerRank.RunElevated("v", NeverFloating == 1);
			}
			else
			{
				PointerRank.CopyTo("t", "e"); //No localize
				PointerRank.NaturalPaging("v", TFormulaMessages.ErrString(InitObj3(NeverFloating, false)));
			}
		}
	}

	/// <summary>
	/// Represents a floating point value cell.
	/// </summary>
	internal sealed class ObjectCreator : StopHost
	{
		internal int VirtualSize;

		/// <summary>
		/// Reads the packed int from offset 6, the same place MvxVisibility.ReverseString puts it.
		/// </summary>
		internal ObjectCreator(byte[] CallbackHash)
		{
			VirtualSize = BitConverter.ToInt32(CallbackHash, 6);
		}


		internal ObjectCreator(double LongPrimitiveN)
		{
			// Throws if the value is NaN, infinite, or unrepresentable in the packed form.
			if (!GetForm(LongPrimitiveN, ref VirtualSize))  FlxMessages.ThrowException(FlxErr.ErrInvalidCellValue, LongPrimitiveN.ToString(CultureInfo.CurrentCulture));		
		}

		internal override int Collation
		{
			get { return 638;}
		}

		internal override byte ProcessEndRead()
		{
			return 3;
		}

		internal override object ToDecimal(TChartFontIndexRecord MailSourceType, ref ProductsModule MemoSaveFail)
		{
			return IsAssetFile();
		}

		internal override double CanInsert(out TCellType TypeSystem, out TFlxFormulaErrorValue IsInteger)
		{
			TypeSystem = TCellType.Number;
			IsInteger = (TFlxFormulaErrorValue)255;
			return IsAssetFile();
		}

		/// <summary>
		/// Unpacks VirtualSize. If bit 1 is set, the upper 30 bits are a signed integer. Otherwise
		/// the value with its low two bits cleared becomes the upper half of a double whose lower
		/// half is zero. If bit 0 is set, the result is divided by 100. Example: 503 has both bits
		/// set, so 503 &gt;&gt; 2 = 125, then 125 / 100 = 1.25.
		/// </summary>
		internal double IsAssetFile()
		{
			double Result = 0;
			if ((VirtualSize & 2) == 2) //Is it an int31?
			{
				int i = VirtualSize >> 2;
                Result = i;
			}
			else
			{
				byte[] Wc = new byte[8];
				uint i = (uint)(VirtualSize & ~(int)3);
				FlexCel.Core.LittleEndian.SetUInt32(Wc, 0 + 4, i);
				Result = BitConverter.ToDouble(Wc, 0);
			}

			if ((VirtualSize & 1) == 1) return Result / 100;
			return Result;
		}

		/// <summary>
		/// Tries the value as-is (i = 0), then times 100 (i = 1, which sets the divide flag). For
		/// each try it prefers the truncated-double form and falls back to the 30-bit integer form.
		/// Returns false if neither try fits. Example: 123456789 has nonzero low double bits but is
		/// an integer in range, so it packs as 123456789 * 4 + 2 = 493827158.
		/// </summary>
		internal static bool GetForm(double ChangeSets, ref int DefaultAnswer)
		{
			// Assigning the literal turns -0.0 into +0.0, so no sign bit is kept for zero.
			if (ChangeSets == 0) ChangeSets = 0;
			for (byte i = 0; i < 2; i++)
			{
				double d =ChangeSets * (1 + 99 * i);
				if (Double.IsInfinity(d) || Double.IsNaN(d)) return false;
				byte[] w = BitConverter.GetBytes(d);
				// This form needs the double's low 32 bits to be zero and the lowest two bits of
				// its upper half to be zero, since those bits will hold the flags.
				if (FlexCel.Core.LittleEndian.GetUInt32(w, 0) == 0 && (w[4] & 3) == 0)
				{
					unchecked{w[4] += i;}
					DefaultAnswer = BitConverter.ToInt32(w,4);
					return true;
				}

				const long HalfWord = 0x1FFFFFFF;
				// The integer must fit in 30 signed bits, because shifting left by 2 makes room
				// for the flags.
				if (Math.Floor(d) == d && d <= HalfWord && d >= -HalfWord - 1)
				{
					DefaultAnswer = (Convert.ToInt32(d) << 2) + i + 2;
					return true;
				}
			}

			return false;
		}

		internal static bool MatchDelegate(double Values4)
		{
			int i = 0;
			return GetForm(Values4, ref i);
		}

		protected override Shortie MovePrevious(MvxImageCache SetIsSpecified)
		{
			ObjectCreator Result = (ObjectCreator)base.MovePrevious(SetIsSpecified);
			Result.VirtualSize = VirtualSize;
			return Result;
		}


		internal  override void GetIdAsync(PlainStylizer OpenFailed, ProdTypeB AsDateTime, int WeeklyToken)
		{
			OpenFailed.TryResolve(VirtualSize);
		}


		internal override void ResetContext(BlobHeapBuffer Topics, int OffsetWidth, MyArray CurrentHeader)
		{
			double Value = IsAssetFile();
			// Unlike GetIdAsync, this writes the unpacked 8-byte double rather than the 4-byte
			// packed int.
			Topics.SplitFullName(BitConverter.GetBytes(Value), 0, 8);
		}


		internal override int InvokeCompiler()
		{
			return checked(base.InvokeCompiler() + 4);
		}
	
		internal override void JValueEquals(PlainStylizer IsModified, ProdTypeB IsMissing, int XamlSource, int ConnectionType, int HoistedReturn, int DefaultPoint)
		{
			AddSnapshot(IsModified, IsMissing, XamlSource, ConnectionType, HoistedReturn, DefaultPoint, VirtualSize);
		}
	
	
		internal static void AddSnapshot(PlainStylizer Value5, ProdTypeB DateTimeField, int TestProperty1, int ForwardEmails, int OtherId, int SchemaProvider, int OkCommand)
		{
            // Writes id 189 and a length that excludes the header, then the same 16-bit pair
            // packing as RouteAttribute.JValueEquals, followed by the packed int.
            Value5.InitAttributes(189, (ushort)(SchemaProvider - BiffHeaderRec.DataSize));
			Value5.ParseLong((ushort)TestProperty1 + (((uint)(ushort)ForwardEmails) << 16));
			Value5.MakeUsingScope(DateTimeField.GetRouteValues(OtherId));
			Value5.TryResolve(OkCommand);
		}

		internal override void ApplyBase(PlainStylizer IsSetter, int RelSeqPos, ProdTypeB IncludeDeleted)
		{
			TestUtc(IsSetter, RelSeqPos, IncludeDeleted, VirtualSize);
		}


		internal static void TestUtc(PlainStylizer OhlohUser, int StrokeColor, ProdTypeB ShowAsPopup, int IsRecording)
		{
			OhlohUser.MakeUsingScope(ShowAsPopup.GetRouteValues(StrokeColor));
			OhlohUser.TryResolve(IsRecording);
		}


		internal override void HeaderCulture(PlainStylizer BirthYear, int WindowTitle, int ItemConverter, ProdTypeB HasCoordinates)
		{
			IsUniqueName(BirthYear, WindowTitle, ItemConverter, HasCoordinates, VirtualSize);
		}

		internal static void IsUniqueName(PlainStylizer SizeOfToken, int SubtypeId, int IndexCount, ProdTypeB CreatedOnUtc, int QuitMenuItem)
		{
			OpenIdStrings.AddTaskAsync(SubtypeId);
			SizeOfToken.MakeUsingScope(CreatedOnUtc.GetRouteValues(IndexCount));
			SizeOfToken.GetLastLine2(BitConverter.GetBytes(QuitMenuItem), 4);
			// The checked cast throws for SubtypeId outside 0..65535.
			SizeOfToken.MakeUsingScope(checked((ushort)SubtypeId));
		
		}

		internal override int TryAddArity()
		{
			return WhenLoop();
		}

		internal override int TestTwoMaxKeys()
		{
            return 6;
		}

		internal override int GetChunkFor()
		{
            return 8;
		}

		internal override void Logical4(MethodInput HasMethods, int IsConfigurable, MasterWithList HttpSource, ArrayWrapper IsHoisted)
		{
			double Value = IsAssetFile();
			// Written as an ISO 8601 date only when IsHoisted.Arity is set and the value is in [0,
			// 2958466). Otherwise it is written as a plain number.
			if (IsHoisted.Arity && Value >= 0 && Value < 2958466.0)
			{
				HasMethods.CopyTo("t", "d"); //No localize
				HasMethods.NaturalPaging("v", FlxDateTime.ToISO8601Local(Value, IsHoisted.ExpectedTag));
			}
			else
			{
				HasMethods.TrickyCast6("v", Value);
			}
		}
	}

	/// <summary>
	/// Walks 2-byte entries starting at offset 4, with AnimationTimer as the entry index.
	/// </summary>
	internal class ReadOperation : BaseJob
	{
		internal ReadOperation(int LinkedId, byte[] ExampleUrl, CSharp718 EmployerIds, OptionValue IntoVariable) :
			base(LinkedId, ExampleUrl, EmployerIds, IntoVariable)
		{
		}

		internal override bool RunEmbedded()
		{
			// Example: with a 10-byte array, counter 0 gives 6 and counter 1 gives 8, so false;
			// counter 2 gives 10, so true.
			return 4 + (AnimationTimer + 1) * 2 >= ConsumerId.Length;
		}

		internal override NancyContext ReverseString()
		{
			// The first argument is the value read at offset 2 plus the entry index.
			var Result = new NancyContext(RenderZoomIn(2) + AnimationTimer, DebugFlags.TestReturn(RenderZoomIn(4 + AnimationTimer * 2)), RouteAttribute.ModuleName);
			// Advances so the next call reads the following entry.
			AnimationTimer++;
			return Result;
		}
	}

	/// <summary>
	/// Same walk as ReadOperation but over 6-byte entries: a 16-bit value followed by a 32-bit
	/// packed number.
	/// </summary>
	internal class MvxVisibility : BaseJob
	{
		private readonly int ClassPattern = 6;

		internal MvxVisibility(int BlogDate, byte[] DatabaseReset, CSharp718 PropertyFunc, OptionValue ExpectedUser):
			base(BlogDate, DatabaseReset, PropertyFunc, ExpectedUser)
		{
		}

		internal override bool RunEmbedded()
		{
			return 4 + (AnimationTimer + 1) * ClassPattern >= ConsumerId.Length;
		}

		internal override NancyContext ReverseString()
		{
			byte[] bxf = new byte[10];
			FlexCel.Core.LittleEndian.SetUInt16(bxf, 0, RenderZoomIn(0));
			FlexCel.Core.LittleEndian.SetUInt16(bxf, 2, RenderZoomIn(2) + AnimationTimer);
			// For counter 1, the entry's fields are read at offsets 10 and 12.
			FlexCel.Core.LittleEndian.SetUInt16(bxf, 4, RenderZoomIn(4 + AnimationTimer * ClassPattern));
			// Places the packed number at offset 6, the offset ObjectCreator's byte-array
			// constructor reads.
			FlexCel.Core.LittleEndian.SetUInt32(bxf, 6, SetTextLength(6 + AnimationTimer * ClassPattern));

			var Result = new NancyContext(RenderZoomIn(2) + AnimationTimer, DebugFlags.TestReturn(RenderZoomIn(4 + AnimationTimer * ClassPattern)), new ObjectCreator(bxf));
			AnimationTimer++;
			return Result;
		}
	}

	/// <summary>
	/// Delegates identity and sizes to the wrapped record but writes it with its own SampleCount.
	/// </summary>
	internal class HttpResponse : Shortie
	{
		internal readonly int SampleCount;

		internal readonly StopHost CachePosition;

		internal HttpResponse(StopHost ExternToken, int AgeSpecified)
		{
			SampleCount = AgeSpecified;
			CachePosition = ExternToken;
		}

		internal override int Collation
		{
			get { return CachePosition.Collation;}
		}
		internal override int WhenLoop()
		{
			return CachePosition.WhenLoop();
		}
		internal override int InvokeCompiler()
		{
			return CachePosition.InvokeCompiler();
		}
	
		internal override void GetIdAsync(PlainStylizer AllTasks, ProdTypeB NoDefaultValue, int RatingSignals)
		{
			// The incoming RatingSignals is dropped in favour of the stored SampleCount.
			CachePosition.GetIdAsync(AllTasks, NoDefaultValue, SampleCount);
		}
	
		protected override Shortie MovePrevious(MvxImageCache RequestOptions)
		{
			// Copies the inner record through GetOperator and rewraps it with the same
			// SampleCount.
			return new HttpResponse((StopHost)GetOperator(CachePosition, RequestOptions), SampleCount);
		}
	}


}
