/*
 * Helpers for report cell references. DebugTarget turns a reference, either a defined name or text
 * such as A1:B2, into two corners with per-coordinate absolute flags, and AsVector shifts the
 * relative coordinates by the offsets in a LinesRenderer. CV_EXPROCFLAGS uses those corners to
 * delete cells and shift the ExpandoAddress counters. LessServices evaluates a function over them
 * and applies the returned cell format. SwitchElement collects LessServices copies and stamps
 * positions onto those added since its last update, and JsonToken keeps a sorted row-to-value
 * table that range edits adjust.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Offsets consumed by AsVector. FileSystem and DoNotAllow are added to relative rows and
	/// columns; ReceiveBuffer and Messenger are added again when the result passes CastConverters
	/// (rows) or DefaultTarget (columns). Example: FileSystem 10, CastConverters 20 and
	/// ReceiveBuffer 5 move relative row 12 to 22, then past 20 to 27, while row 5 only becomes 15.
	/// </summary>
	internal class LinesRenderer
	{
		internal int FileSystem;
		internal int DoNotAllow;
		internal int ReceiveBuffer;
		internal int Messenger;
		internal int CastConverters;
		internal int DefaultTarget;

		internal LinesRenderer(int AIsAddersLeft, int AIsAddersRight, int ASensorsRight, int ASensorsLeft, int AIsSteeringRight, int IsSteeringLeft)
		{
			this.FileSystem = AIsAddersLeft;
			this.DoNotAllow = AIsAddersRight;
			this.ReceiveBuffer = ASensorsRight;
			this.Messenger = ASensorsLeft;
			this.CastConverters = AIsSteeringRight;
			this.DefaultTarget = IsSteeringLeft;
		}
	}

	internal abstract class DebugTarget: TNumberConstToken, IDisposable
	{
		protected TOneCellValue IsSingleProc;
		protected int MarginControl;
		protected int Typeface;
		protected int Radial;
		protected int HiddenForm;
		protected bool Description;
		protected bool Child;
		protected bool EventXml;
		protected bool Tagger;

		internal DebugTarget(TOneCellValue ADebug, DynamicDrop AStreamMode, int AOwnerAddress, int ACreatedNumber) : base(AStreamMode, 0, 0, AOwnerAddress, ACreatedNumber)
		{
			if (ADebug != null)
			{
				// A reference with exactly one entry whose DoNothing is 0 is resolved once here;
				// any other reference is kept in IsSingleProc and resolved again at each AsVector
				// call.
				if (ADebug.Expiry == 1 && (int)ADebug[0].DoNothing == 0)
				{
					MultipleMixins(ADebug);
				}
				else
				{
					IsSingleProc = ADebug;
				}
			}
		}

		/// <summary>
		/// Evaluates ARange at the current position (DataSorted-1, CurrentModule-1) and reads the
		/// resulting text. A defined name is looked up on the active sheet first, then with sheet
		/// 0. A name gives relative corners; if it lies on another sheet both sheet fields take its
		/// index, otherwise both are -1.
		/// </summary>
		protected void MultipleMixins(TOneCellValue ARange)
		{
            XmlPIMapping R = new XmlPIMapping();
			R.SwitchPart = ARange.BlockBlobValue;
			ARange.ReadCallback(DataSorted - 1, CurrentModule - 1, 0, 0, R);

			FlexCel.Core.TXlsNamedRange Name = R.SwitchPart.GetNamedRange(GotoRemoval.WriteFlyweight(R.Entries), -1, R.SwitchPart.ActiveSheet);
			if (Name == null) Name = R.SwitchPart.GetNamedRange(GotoRemoval.WriteFlyweight(R.Entries), -1, 0);
			if (Name != null)
			{
				DEFAULT = Name.Top;
				Timestamps = Name.Left;
				MarginControl = Name.Bottom;
				Typeface = Name.Right;
				if (Name.SheetIndex != R.SwitchPart.ActiveSheet)
				{
					Radial = Name.SheetIndex;
					HiddenForm = Name.SheetIndex;
				}
				else
				{
					Radial = -1;
					HiddenForm = -1;
				}
				Description = false;
				Child = false;
				EventXml = false;
				Tagger = false;
				return;
			}
			else
			{
				// Without a name, the text is split at the range separator, and more than two
				// parts report ErrInvalidRef. With one part the second corner reuses the first
				// address, so "B3" yields a one-cell range.
				string[] TopLeft = GotoRemoval.WriteFlyweight(R.Entries).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
				if (TopLeft == null || TopLeft.Length != 2 && TopLeft.Length != 1) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, GotoRemoval.WriteFlyweight(R.Entries));
				FlexCel.Core.TCellAddress CellRef = new FlexCel.Core.TCellAddress(TopLeft[0]);

				if (CellRef.Sheet == null || CellRef.Sheet.Length == 0) 
					Radial = -1;
				else
					Radial = ARange.BlockBlobValue.GetSheetIndex(CellRef.Sheet);
				DEFAULT = CellRef.Row;
				Timestamps = CellRef.Col;
				Description = CellRef.RowAbsolute;
                Child = CellRef.ColAbsolute;

                if (TopLeft.Length > 1)
				{
					CellRef = new FlexCel.Core.TCellAddress(TopLeft[1]);
				}
				// A second corner without a sheet inherits the first corner's sheet.
				if (CellRef.Sheet == null || CellRef.Sheet.Length == 0) 
					HiddenForm = Radial;
				else
					HiddenForm = ARange.BlockBlobValue.GetSheetIndex(CellRef.Sheet);
				MarginControl = CellRef.Row;
				Typeface = CellRef.Col;
				EventXml = CellRef.RowAbsolute;
                Tagger = CellRef.ColAbsolute;
            }
		}

		/// <summary>
		/// Absolute coordinates are returned unchanged; relative ones get the LinesRenderer
		/// offsets.
		/// </summary>
		protected void AsVector(LinesRenderer ALocation, out int ATop, out int ALeft, out int ABottom, out int ARight)
		{
			if (IsSingleProc != null)
			{
				MultipleMixins(IsSingleProc);
			}

			ATop = OptionalValue;
			if (!Description)
			{
				ATop = ATop + ALocation.FileSystem;
				if (ATop > ALocation.CastConverters) ATop = ATop + ALocation.ReceiveBuffer;
			}

			ABottom = MarginControl;
			if (!EventXml)
			{
				ABottom = ABottom + ALocation.FileSystem;
				if (ABottom > ALocation.CastConverters) ABottom = ABottom + ALocation.ReceiveBuffer;
			}

			ALeft = ValueTwo;
			if (!Child)
			{
				ALeft = ALeft + ALocation.DoNotAllow;
				if (ALeft > ALocation.DefaultTarget) ALeft = ALeft + ALocation.Messenger;
			}

			ARight = Typeface;
			if (!Tagger)
			{
				ARight = ARight + ALocation.DoNotAllow;
				if (ARight > ALocation.DefaultTarget) ARight = ARight + ALocation.Messenger;
			}
		}

		/// <summary>
		/// Only the stored reference is released here; LessServices disposes its own fields and
		/// then calls this.
		/// </summary>
		protected virtual void Dispose(bool ADispose)
		{
			if (ADispose)
			{
				if (IsSingleProc != null) IsSingleProc.Dispose();
				IsSingleProc = null;
			}
		}

		#region IDisposable Members
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this); //No finalizer, but shutting up FxCop.
		}
		#endregion
	}

	internal class CV_EXPROCFLAGS: DebugTarget
	{
		internal CV_EXPROCFLAGS (TOneCellValue AConverterFactory, DynamicDrop AStreamMode, int AOwnerAddress, int ACreatedNumber) : base(AConverterFactory, AStreamMode, AOwnerAddress, ACreatedNumber)
		{}

		internal override void TracePayload(FlexCel.Core.ExcelFile AOriginal, LinesRenderer AWidthReplace, ExpandoAddress AWriterThread)
		{
			int Top, Left, Bottom, Right;
			AsVector(AWidthReplace, out Top, out Left, out Bottom, out Right);

			FlexCel.Core.TFlxInsertMode TMode;
			FlexCel.Core.TXlsCellRange CellRect;
			WriteObjectId(Top, Left, Bottom, Right, out TMode, out CellRect);
			// Nothing happens when WriteObjectId gives no rectangle. When both sheet fields are
			// above 0 the delete spans those sheets; otherwise the overload without sheet
			// arguments is used.
			if (CellRect == null) return;
			if (Radial > 0 && HiddenForm > 0)
			{
				AOriginal.DeleteRange(Radial, HiddenForm, CellRect, TMode);
			}
			else
			{
				AOriginal.DeleteRange(CellRect, TMode);
			}

			// Counters move unless both sheets are set and the span lies wholly after or before
			// the active sheet. Row modes move the writer up by the deleted row count over a
			// column span ColCount wide, starting at ValueTwo plus the column offset. Column modes
			// move it left by the deleted column count over the matching row span.
			if (!(Radial > 0 && HiddenForm > 0 && (Radial > AOriginal.ActiveSheet || HiddenForm < AOriginal.ActiveSheet)))
			{
				if (AWriterThread != null)
				{
					if (NamespaceUri == FlexCel.Core.TFlxInsertMode.ShiftRangeDown || NamespaceUri == FlexCel.Core.TFlxInsertMode.ShiftRowDown)
					{
						AWriterThread.Unread(-CellRect.RowCount, ValueTwo + AWidthReplace.DoNotAllow, ValueTwo + AWidthReplace.DoNotAllow + CellRect.ColCount - 1, AWidthReplace.DoNotAllow);
						AWriterThread.TabControl1 += -CellRect.RowCount;
					}
					else if (NamespaceUri == FlexCel.Core.TFlxInsertMode.ShiftColRight || NamespaceUri == FlexCel.Core.TFlxInsertMode.ShiftRangeRight)
					{
						AWriterThread.GetQualifier(-CellRect.ColCount, OptionalValue + AWidthReplace.FileSystem, OptionalValue + AWidthReplace.FileSystem + CellRect.RowCount - 1, AWidthReplace.FileSystem);
						AWriterThread.LineStrings += -CellRect.ColCount;
					}
				}
			}
		}

		/// <summary>
		/// Row and column modes widen to full bands and become the matching range mode.
		/// ShiftRowDown covers rows Top..Bottom across columns 1..Max_Columns+1, and ShiftColRight
		/// covers columns Left..Right across rows 1..Max_Rows+1. Range modes keep the exact
		/// rectangle; any other mode leaves ACellRect null.
		/// </summary>
		private void WriteObjectId(int ATop, int ALeft, int ABottom, int ARight, out FlexCel.Core.TFlxInsertMode ATMode, out FlexCel.Core.TXlsCellRange ACellRect)
		{
			ATMode = NamespaceUri;
			ACellRect = null;
			switch (NamespaceUri)
			{
			case FlexCel.Core.TFlxInsertMode.ShiftRowDown:
				ATMode = FlexCel.Core.TFlxInsertMode.ShiftRangeDown;
				ACellRect = new FlexCel.Core.TXlsCellRange(ATop, 1, ABottom, FlexCel.Core.FlxConsts.Max_Columns+1);
				break;

			case FlexCel.Core.TFlxInsertMode.ShiftColRight:
				ATMode = FlexCel.Core.TFlxInsertMode.ShiftRangeRight;
				ACellRect = new FlexCel.Core.TXlsCellRange(1, ALeft, FlexCel.Core.FlxConsts.Max_Rows+1, ARight);
				break;
		
			case FlexCel.Core.TFlxInsertMode.ShiftRangeDown:
			case FlexCel.Core.TFlxInsertMode.ShiftRangeRight:
				ACellRect = new FlexCel.Core.TXlsCellRange(ATop, ALeft, ABottom, ARight);
				break;
			}
		}


	}

	/// <summary>
	/// Keeps tokens in the order added; the indexer follows List rules for out-of-range indexes.
	/// </summary>
	internal class TableRequest
	{
		private List<TNumberConstToken> FDestinationTargets  = new List<TNumberConstToken>();


        internal TableRequest()
        {}

		internal void JValueEquals(TNumberConstToken AParent)
		{
			FDestinationTargets.Add(AParent);
		}

		internal int PartitionKey
		{
			get { return FDestinationTargets.Count; }
		}

        internal TNumberConstToken this[int AIndex]
		{
			get { return FDestinationTargets[AIndex]; }
		}
	}


	internal class LessServices: DebugTarget
	{
		private MethodEntry FFun;
		private TOneCellValue FArgs;
		private TOneCellValue[] FFinalParams;


        /// <summary>
        /// Always built with DynamicDrop.T1CommitPos as the mode.
        /// </summary>
        internal LessServices(MethodEntry AFun, TOneCellValue ADataSource,
                              TOneCellValue ARange, TOneCellValue[] AParentParams,
                              int ARight, int AEqualsCode):
            base(ADataSource, DynamicDrop.T1CommitPos, ARight, AEqualsCode)
        {
            FFun = AFun;
            FArgs = ARange;
            FFinalParams = AParentParams;
        }

        internal override void TracePayload(FlexCel.Core.ExcelFile AFileName, LinesRenderer ASuggests, ExpandoAddress ANoCacheHint)
		{
			int TopLeftTop, TopLeftLeft, BottomRightBottom, BottomRightRight;
			AsVector(ASuggests, out TopLeftTop, out TopLeftLeft, out BottomRightBottom, out BottomRightRight);

			// MinCol and MaxCol take the smaller and larger of the two row values, and MinRow and
			// MaxRow those of the two column values. A reference written bottom-right first
			// therefore still gives an ordered rectangle; the first pair is passed as rows
			// throughout.
			int MinCol = Math.Min(TopLeftTop, BottomRightBottom);
			int MinRow = Math.Min(TopLeftLeft, BottomRightRight);
			int MaxCol = Math.Max(TopLeftTop, BottomRightBottom);
			int MaxRow = Math.Max(TopLeftLeft, BottomRightRight);

			XmlPIMapping R = new XmlPIMapping();
			R.SwitchPart = AFileName;
			FArgs.ReadCallback(DataSorted - 1, CurrentModule - 1, 0, 0, R);
			FlexCel.Core.TXlsCellRange RangeToUpdate = new FlexCel.Core.TXlsCellRange(MinCol, MinRow, MaxCol, MaxRow);

			object[] Params = MethodEntry.DeleteAlice(AFileName, DataSorted-1, CurrentModule-1, 0, 0, FFinalParams);

			// When OutputXml is false nothing changes. With no SendQueue, one format from Attach
			// covers the rectangle; otherwise SameContents is applied together with SendQueue and
			// Length.
			ZoomType Obj = FFun.Serializable(GotoRemoval.WriteFlyweight(R.Entries), AFileName, RangeToUpdate, Params);
            if (Obj.SendQueue == null)
			{
				if (Obj.OutputXml())
				{
                    AFileName.SetCellFormat(MinCol, MinRow, MaxCol, MaxRow, Obj.Attach(AFileName));
				}
			}
            else if (Obj.OutputXml())
            {
                AFileName.SetCellFormat(MinCol, MinRow, MaxCol, MaxRow, Obj.SameContents(AFileName), Obj.SendQueue, Obj.Length);
            }
		}

		/// <summary>
		/// MemberwiseClone is shallow: the copy shares FFun, FArgs, FFinalParams and IsSingleProc
		/// with the original, so disposing either one releases objects the other still holds.
		/// </summary>
		internal LessServices FilterMaxStack()
		{
			return (LessServices)this.MemberwiseClone();
		}

        /// <summary>
        /// Collapses both corners onto a single cell at row ACall, column ACancel.
        /// </summary>
        internal void ArrayInsert(int ACall, int ACancel)
        {
            DEFAULT = ACall;
            MarginControl = ACall;
            Timestamps = ACancel;
            Typeface = ACancel;
        }

        internal void RecordLogging(FlexCel.Core.ExcelFile ASourcesList, int AReservedCommit, int ANullHost)
        {
            // The extra-shift offsets and thresholds are zero, so rows and columns only move by
            // AReservedCommit and ANullHost. Passing no ExpandoAddress means no writer counters
            // change.
            TracePayload(ASourcesList, new LinesRenderer(AReservedCommit, ANullHost, 0, 0, 0, 0), null);
        }

        protected override void Dispose(bool ADispose)
        {
            if (ADispose)
            {
                if (FArgs != null) FArgs.Dispose();
                FArgs = null;
                if (FFinalParams != null)
                {
                    for (int i = 0; i < FFinalParams.Length; i++)
                    {
                        if (FFinalParams[i] != null) FFinalParams[i].Dispose();
                    }
					FFinalParams = null;
                }
            }
            base.Dispose(ADispose);
        }
    }

	/// <summary>
	/// Stores copies rather than the cells passed in, so later ArrayInsert calls do not touch the
	/// caller's objects.
	/// </summary>
	internal class SwitchElement: System.Collections.Generic.IEnumerable<LessServices>
	{
		private List<LessServices> FNodes;
		private int FLastGoodToUpdateIndex;

		internal SwitchElement()
		{
			FNodes = new List<LessServices>();
            FLastGoodToUpdateIndex = 0;
        }

        internal void DrawFoldLines(LessServices ACell)
        {
            FNodes.Add(ACell.FilterMaxStack());
        }

        /// <summary>
        /// Updates only the nodes added since the previous call. Example: after three adds,
        /// AddProfile(5, 2) sets all three to row 5, column 2 and remembers 3; after two more adds,
        /// AddProfile(7, 1) changes just the last two.
        /// </summary>
        internal void AddProfile(int ADebug, int AFirstRowVisibleOffset)
        {
            int finalCount = FNodes.Count;
            for (int i = FLastGoodToUpdateIndex; i < finalCount; i++)
            {
                FNodes[i].ArrayInsert(ADebug, AFirstRowVisibleOffset);
            }
            FLastGoodToUpdateIndex = finalCount;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return FNodes.GetEnumerator();
        }

        #region IEnumerable<LessServices> Members
        System.Collections.Generic.IEnumerator<LessServices> System.Collections.Generic.IEnumerable<LessServices>.GetEnumerator()
        {
            return FNodes.GetEnumerator();
        }
        #endregion
    }

    internal class MapEquivalence
    {
		internal BsonConstants Referer;
		internal BsonConstants CloudAnonSync;
		internal TOneCellValue Assocs;
		internal TOneCellValue WriteFloat;

		internal MapEquivalence(BsonConstants ALegendOptions, BsonConstants ATypeStyle, TOneCellValue ASwitchLink, TOneCellValue AEmphasis)
		{
			this.Referer = ALegendOptions;
			this.CloudAnonSync = ATypeStyle;
			this.Assocs = ASwitchLink;
			this.WriteFloat = AEmphasis;
		}

		/// <summary>
		/// Returns 0 for a null source. Otherwise it evaluates the source at position (0, 0) and
		/// converts with the current culture, so the decimal separator follows that culture.
		/// </summary>
		internal static double AsCharacter(FlexCel.Core.ExcelFile AParser, TOneCellValue ADataSource)
        {
			if (ADataSource == null) return 0;

			XmlPIMapping R = new XmlPIMapping();
			R.SwitchPart = AParser;
			ADataSource.ReadCallback(0, 0, 0, 0, R);

			return Convert.ToDouble(R.Entries, System.Globalization.CultureInfo.CurrentCulture);
        }
    }
        
    internal class UnixUtils
    {
		internal SystemManager EndFinally;
		internal double TfPos3;
		internal int BundlePipeline;
		internal bool MethodLists;
		internal TAutofitMerged EntityNotFound;

		/// <summary>
		/// Starting settings that callers may overwrite field by field.
		/// </summary>
		internal UnixUtils()
		{
            EndFinally = SystemManager.CModOpt;
            TfPos3 = 1;
            MethodLists = true;
            EntityNotFound = TAutofitMerged.OnLastCell;
		}
	}


	/// <summary>
	/// Keys ignore case using ordinal comparison; EvenPow reports ErrInvalidFormat for a missing
	/// key instead of returning null.
	/// </summary>
	internal sealed class SomeController: Dictionary<string, ZoomType>
	{
		public SomeController():base(StringComparer.OrdinalIgnoreCase)
		{}

		public ZoomType EvenPow(string DBProvider)
		{
			ZoomType Obj;
			if (!TryGetValue(DBProvider, out Obj))
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, DBProvider);
			}

			return Obj;
		}
	}

    /// <summary>
    /// Same case-insensitive ordinal keys, so "Total" and "TOTAL" name one entry and adding both
    /// throws from Dictionary.Add.
    /// </summary>
    internal sealed class OAuthTools : Dictionary<string, TOneCellValue>
    {
        public OAuthTools() : base(StringComparer.OrdinalIgnoreCase)
        { }
    }

	internal sealed class PlaceGeoJson : Dictionary<string, TFlexCelUserFunction>
	{
		public PlaceGeoJson() : base(StringComparer.OrdinalIgnoreCase)
		{ }
	}

    internal sealed class DocProto : Dictionary<string, string>
    {
        public DocProto() : base(StringComparer.OrdinalIgnoreCase)
        { }
    }

    internal class AnnualCalendar
	{
		internal DocProto AspectCheckbox;
		internal OAuthTools Deserializer;

		internal AnnualCalendar(DocProto ASupportedCultures, OAuthTools AFunctions)
		{
			this.AspectCheckbox = ASupportedCultures;
			this.Deserializer = AFunctions;
		}
	}

	/// <summary>
	/// Sorted map from row to an accumulated value, seeded with the constructor's row at 0.
	/// </summary>
	internal class JsonToken
	{
		private System.Collections.Generic.SortedList<int, int> FStates;

		public JsonToken(int ARow)
		{
			FStates = new System.Collections.Generic.SortedList<int, int>();

			FStates.Add(ARow, 0);
		}

		/// <summary>
		/// Adds ADifference to the entry for ARowDependent and to every later entry up to AMaxRows.
		/// A key at AMaxRows+1 is first inserted with the value of the entry before it, so rows
		/// past the range keep the earlier value; a new ARowDependent key likewise starts from its
		/// predecessor. Example from {0:0}: WithGeolocator(5, 9, 3) gives {0:0, 5:3, 10:0}.
		/// </summary>
		public void WithGeolocator(int ARowDependent, int AMaxRows, int ADifference)
		{
			if (ADifference == 0) return;

			if (!FStates.ContainsKey(AMaxRows + 1))
			{
				FStates.Add(AMaxRows + 1, 0); //Ensure we have a position on range end. this way the effect gets canceled.
				int Index = FStates.IndexOfKey(AMaxRows + 1);
				if (Index > 0) FStates[AMaxRows + 1] = FStates.Values[Index - 1];
			}

			int CurrentValue = 0;
			if (!FStates.TryGetValue(ARowDependent, out CurrentValue))
			{
				FStates[ARowDependent] = 0;
				int Index = FStates.IndexOfKey(ARowDependent);
				if (Index > 0) FStates[ARowDependent] = FStates.Values[Index - 1];
			}
			FStates[ARowDependent] += ADifference;

			for (int i = FStates.IndexOfKey(ARowDependent) + 1; i < FStates.Count; i++)
			{
				if (FStates.Keys[i] > AMaxRows) break;
				FStates[FStates.Keys[i]] += ADifference;
			}
		}

		/// <summary>
		/// Returns the largest value among entries whose row is at most ATestRow, starting from the
		/// first entry. With {0:0, 5:3, 10:0}, row 7 returns 3 and row 2 returns 0.
		/// </summary>
		public int ToXmlDocument(int ATestRow)
		{
			if (FStates.Count == 0) return 0; //same as if we had no rows in this table
			if (FStates.Keys[0] > ATestRow) return 0; //the test row is before the firist record.
			
			//We assume only one record of each row is applied here.
			int R = FStates.Values[0];
			for (int i = 1; i < FStates.Count; i++)
			{
				if (FStates.Values[i] > R && FStates.Keys[i] <= ATestRow)
				{
					R = FStates.Values[i];
				}
			}
			return R;
		}

		/// <summary>
		/// Key at a sorted position, ascending by row, valid for 0..RefireCount-1; AddWidget gives
		/// the value at the same position.
		/// </summary>
		public int GetGacPaths(int AIndex)
		{
			return FStates.Keys[AIndex];
		}

		public int AddWidget(int AIndex)
		{
			return FStates.Values[AIndex];
		}

		public int RefireCount
		{
			get	{return FStates.Count;}
		}
	}

}
