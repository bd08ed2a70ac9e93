/*
 * Applies stored changes to a sheet in OnProjections, using CalendarEvent offsets: SafeArray is
 * added to rows and Ensures to columns. NancySparkView inserts space and copies a named range from
 * an included file. Layout and ProfileFields delete a strip of cells and report it to the
 * AddressOne tracker, and TableAttribute sets a computed format on a rectangle. NamedArgument
 * stores copies of TableAttribute objects and stamps positions on those added since its previous
 * call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class CalendarEvent
	{
		internal int SafeArray;
		internal int Ensures;
		internal int AudioGreeting;
		internal int Ordered;
		internal int Sharded;
		internal int FileStreams;

		internal CalendarEvent(int IsolationLevel, int EqualsSign, int Plugins, int KeyContainer, int EncryptedKey, int Picture)
		{
			SafeArray = IsolationLevel;
			Ensures = EqualsSign;
			AudioGreeting = Plugins;
			Ordered = KeyContainer;
			Sharded = EncryptedKey;
			FileStreams = Picture;
		}

	}



	/// <summary>
	/// With UniqueInput, StateExpandUp comes from the rows copy option and RequestId from the
	/// columns one.
	/// </summary>
	internal class NancySparkView: HostControl
	{
		private DataBuffer RidOfField;
		private bool RequestId;
		private bool StateExpandUp;

		internal NancySparkView(DataBuffer OuterSelector, int ProductName, int IsOptional, bool History, bool StartsWithAny)
			: base(OuterSelector.Rotate180, ProductName, IsOptional)
		{
			RidOfField = OuterSelector;
			StateExpandUp = History;
			RequestId = StartsWithAny;
		}

		/// <summary>
		/// The named range LastMessage is read from the file that RidOfField.Unassign returns.
		/// Space is inserted for all but its last column or row, formats are copied, and then the
		/// whole range is copied in. For B2:E10 in column mode, B2:D10 is inserted, and Events
		/// grows by 3 when Properties is given.
		/// </summary>
		internal override void OnProjections(ExcelFile AsByteArray, CalendarEvent NewLineType, AddressOne Properties)
		{
            ExcelFile CurrentDataSet = RidOfField.Unassign();
            TXlsNamedRange NewNamedRange = CurrentDataSet.GetNamedRange(RidOfField.LastMessage, CurrentDataSet.ActiveSheet);


			if (NoDefaultValue == TFlxInsertMode.ShiftColRight || NoDefaultValue == TFlxInsertMode.ShiftRangeRight) 
			{
				TXlsCellRange HighlightRange = new TXlsCellRange(NewNamedRange.Top, NewNamedRange.Left, NewNamedRange.Bottom, NewNamedRange.Right - 1);
				if (NoDefaultValue == TFlxInsertMode.ShiftColRight) 
				{
					HighlightRange.Top = 1;
					HighlightRange.Bottom = FlxConsts.Max_Rows + 1;
				}

				// A one-column range inserts nothing but is still copied further down.
				if (NewNamedRange.Left <= NewNamedRange.Right && NewNamedRange.Left < NewNamedRange.Right) 
				{
					int PrepareEmail = SnapshotTime + NewLineType.SafeArray;
					if (NoDefaultValue == TFlxInsertMode.ShiftColRight) PrepareEmail = 1;
					AsByteArray.InsertAndCopyRange(HighlightRange, 
						PrepareEmail, Counter8 + NewLineType.Ensures, 1, 
						NoDefaultValue, TRangeCopyMode.None);

					if (Properties != null)
					{
						Properties.GetInterfaces(HighlightRange.ColCount, SnapshotTime + NewLineType.SafeArray, SnapshotTime + NewLineType.SafeArray + HighlightRange.RowCount, NewLineType.SafeArray);
						Properties.Events += HighlightRange.ColCount;
					}
				}

                TestBlue(AsByteArray, NewLineType, CurrentDataSet, NewNamedRange);

				if (NewNamedRange.Left <= NewNamedRange.Right)
				{
                    AsByteArray.InsertAndCopyRange(NewNamedRange, 
						SnapshotTime + NewLineType.SafeArray, 
						Counter8 + NewLineType.Ensures, 1, 
						TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, CurrentDataSet, CurrentDataSet.ActiveSheet);
				}
			}
			else //  FlxInsertMode.ShiftRowDown, FlxInsertMode.ShiftRangeDown
			{
				// Row mode mirrors the column branch: the last row is left out and, for
				// ShiftRowDown, every column is spanned and the destination column is forced to 1.
				TXlsCellRange HighlightRange = new TXlsCellRange(NewNamedRange.Top, NewNamedRange.Left, 
					NewNamedRange.Bottom - 1, NewNamedRange.Right);

				if (NoDefaultValue == TFlxInsertMode.ShiftRowDown)
				{
					HighlightRange.Left = 1;
					HighlightRange.Right = FlxConsts.Max_Columns + 1;
				}

				if (NewNamedRange.Top <= NewNamedRange.Bottom && NewNamedRange.Top < NewNamedRange.Bottom) 
				{
					int OriginalRequestQueueFolder = Counter8 + NewLineType.Ensures;
					if (NoDefaultValue == TFlxInsertMode.ShiftRowDown) OriginalRequestQueueFolder = 1;
					AsByteArray.InsertAndCopyRange(HighlightRange, SnapshotTime + NewLineType.SafeArray, 
						OriginalRequestQueueFolder, 1, 
						NoDefaultValue, TRangeCopyMode.None);

                    if (Properties != null)
                    {
                        Properties.PushAllWrapped(HighlightRange.RowCount, Counter8 + NewLineType.Ensures, Counter8 + NewLineType.Ensures + HighlightRange.ColCount, NewLineType.Ensures);
                        Properties.Escape += HighlightRange.RowCount;
                    }
				}

                TestBlue(AsByteArray, NewLineType, CurrentDataSet, NewNamedRange);

				if (NewNamedRange.Top <= NewNamedRange.Bottom)
				{
                    AsByteArray.InsertAndCopyRange(NewNamedRange, 
						SnapshotTime + NewLineType.SafeArray, Counter8 + NewLineType.Ensures, 1, 
						TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, CurrentDataSet, CurrentDataSet.ActiveSheet);
				}
			}
		}

		/// <summary>
		/// Column formats are copied when RequestId is set, or when a ShiftColRight range misses
		/// some rows. Row settings are copied when StateExpandUp is set, or when a ShiftRowDown
		/// range misses some columns.
		/// </summary>
		private void TestBlue(ExcelFile Palette, CalendarEvent Lowercase, ExcelFile IsFooBarred, TXlsCellRange HasFields)
		{
			if (RequestId || (NoDefaultValue == TFlxInsertMode.ShiftColRight && (HasFields.Top > 1 || HasFields.Bottom < FlxConsts.Max_Rows + 1)))
					Palette.CopyColFormats(IsFooBarred, IsFooBarred.ActiveSheet, HasFields.Left, Counter8 + Lowercase.Ensures, HasFields.ColCount);

			if (StateExpandUp || (NoDefaultValue == TFlxInsertMode.ShiftRowDown && (HasFields.Left > 1 || HasFields.Right < FlxConsts.Max_Columns + 1)))
			{
				// Bottom is inclusive here: every row of the range is copied.
				for (int r = HasFields.Top; r <= HasFields.Bottom; r++)
				{
					if (IsFooBarred.IsEmptyRow(r)) continue;
					// With Top 3, SnapshotTime 10 and SafeArray 2, row 3 goes to 12 and row 4 to
					// 13.
					int DestRow = r - HasFields.Top + SnapshotTime + Lowercase.SafeArray;
					Palette.SetRowHeight(DestRow, IsFooBarred.GetRowHeight(r));
					Palette.SetRowOptions(DestRow, IsFooBarred.GetRowOptions(r));
					TFlxFormat RowFmt = IsFooBarred.GetFormat(IsFooBarred.GetRowFormat(r));
					RowFmt.LinkedStyle.AutomaticChoose = false;
					Palette.SetRowFormat(DestRow, Palette.AddFormat(RowFmt));

					// The last sheet row has no next row, so keep-together is skipped there.
					if (DestRow + 1 <= FlxConsts.Max_Rows)
						Palette.KeepRowsTogether(DestRow, DestRow + 1, IsFooBarred.GetKeepRowsTogether(r), true);
				}
			}
		}
	}

	internal class Layout: HostControl
	{
		internal int NgProperty;
		internal Layout(int ArrayProperty, int LayoutName, int FirstExtent)
			: base(DMDSLBase.ProvRsaFull, ArrayProperty, LayoutName)
		{
			NgProperty = FirstExtent;
		}

		/// <summary>
		/// Deletes one row from column Counter8 to NgProperty and records it as -1 through
		/// PushAllWrapped and Escape. Matching is read without a null check, so it must be given.
		/// </summary>
		internal override void OnProjections(ExcelFile BaseAdress, CalendarEvent DateFormat, AddressOne Matching)
		{
			BaseAdress.DeleteRange(new TXlsCellRange(SnapshotTime + DateFormat.SafeArray, Counter8 + DateFormat.Ensures,
				SnapshotTime + DateFormat.SafeArray, NgProperty + DateFormat.Ensures), TFlxInsertMode.ShiftRangeDown);
            Matching.PushAllWrapped(-1, Counter8 + DateFormat.Ensures, NgProperty + DateFormat.Ensures, DateFormat.Ensures);
            Matching.Escape--;
        }
	}


	internal class ProfileFields: HostControl
	{
		internal int Receiving;
		internal ProfileFields(int Culture, int TimeMillis, int FidOrder)
			: base(DMDSLBase.TokenCookieKey, TimeMillis, Culture)
		{
			Receiving = FidOrder;
		}

		/// <summary>
		/// Deletes one column at Counter8 from row SnapshotTime to row Receiving, then records it
		/// as -1 through GetInterfaces and Events.
		/// </summary>
		internal override void OnProjections(ExcelFile TypeProperty, CalendarEvent NextRowKey, AddressOne CounterName)
		{
			TypeProperty.DeleteRange(new TXlsCellRange(SnapshotTime + NextRowKey.SafeArray, Counter8 + NextRowKey.Ensures, 
				Receiving + NextRowKey.SafeArray, Counter8 + NextRowKey.Ensures), TFlxInsertMode.ShiftRangeRight);
			CounterName.GetInterfaces(-1, SnapshotTime + NextRowKey.SafeArray, Receiving + NextRowKey.SafeArray, NextRowKey.SafeArray);
			CounterName.Events--;
		}
	}

	internal class TableAttribute: SymWriter
	{
		private NullExpression LayoutHeight;
		private TOneCellValue AccountName;

		internal TableAttribute(NullExpression EventSourcing, TOneCellValue TypeMap, TOneCellValue AdoUtil): base(TypeMap, DMDSLBase.Int32Null)
		{
			LayoutHeight = EventSourcing;
			AccountName = AdoUtil;
		}

		/// <summary>
		/// Top pairs with Right and Left with Bottom, and Min and Max order each pair, so Top 8
		/// with Right 3 gives rows 3 to 8. The text of AccountName becomes a RouteInput: without an
		/// Envelope only format index TypeDef is set; otherwise its format is applied through
		/// Envelope.
		/// </summary>
		internal override void OnProjections(ExcelFile FormIndex, CalendarEvent FolderSize, AddressOne ElseBlock)
		{
			int Top, Left, Right, Bottom;
			InitCollection(FolderSize, out Top, out Left, out Right, out Bottom);

			int CellIniR = Math.Min(Top, Right);
			int CellIniC = Math.Min(Left, Bottom);
			int CellEndR = Math.Max(Top, Right);
			int CellEndC = Math.Max(Left, Bottom);

			BarDto Ctx = new BarDto();
			Ctx.InterfaceType = FormIndex;
			AccountName.PartialReset(0, 0, 0, 0, Ctx);
            RouteInput Att = LayoutHeight.ConvertToSByte(KnownTypeCache.CheckText(Ctx.CurrentChain));

			if (Att.Envelope == null)
			{
				FormIndex.SetCellFormat(CellIniR, CellIniC, 
					CellEndR, CellEndC, 
					Att.TypeDef);
			}
			else
			{
				FormIndex.SetCellFormat(CellIniR, CellIniC, 
					CellEndR, CellEndC, 
					FormIndex.GetFormat(Att.TypeDef),
					Att.Envelope, 
					Att.Scavenged);
			}
		}


		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the copy refers to the same AccountName as the
		/// original.
		/// </summary>
		internal TableAttribute DoInsert()
		{
			return (TableAttribute)MemberwiseClone();
		}

		internal void WithIndex(int RepeatInterval, int ReservedSeats)
		{
			ForceDefault = RepeatInterval;
			Convention = RepeatInterval;
			EnabledName = ReservedSeats;
			SYSCOMMAND = ReservedSeats;
		}

		/// <summary>
		/// Passes null as the tracker, which OnProjections here never reads.
		/// </summary>
		internal void TestLength0(ExcelFile Entries, int DefaultClosed, int Histogram)
		{
			OnProjections(Entries, 
				new CalendarEvent(DefaultClosed, Histogram, 0, 0, 0, 0), null);
		}

		protected override void Dispose(bool IsElevated)
		{
			if (IsElevated)
			{
				if (AccountName != null) AccountName.Dispose();
				AccountName = null;
			}

			base.Dispose(IsElevated);
		}
    }

	/// <summary>
	/// Stores copies made by DoInsert; Attached counts the copies that already got positions.
	/// </summary>
	internal class NamedArgument: IEnumerable<TableAttribute>
	{
		private List<TableAttribute> FavoriteColor;
		private int Attached;

		internal NamedArgument()
		{
			FavoriteColor = new List<TableAttribute>();
			Attached = 0;
		}

		internal void TestId(TableAttribute StringValue)
		{
			FavoriteColor.Add(StringValue.DoInsert());
		}

		/// <summary>
		/// Only copies added since the last call are stamped. After three adds, a call covers 0 to
		/// 2 and sets Attached to 3; after two more adds, the next call covers only 3 and 4.
		/// </summary>
		internal void HandleApply(int AstNodes, int Unacknowledged)
		{
			int Handler = FavoriteColor.Count;
			for (int r = Attached; r < Handler; r++)
				FavoriteColor[r].WithIndex(AstNodes, Unacknowledged);
			Attached = Handler;
		}

		#region IEnumerable<TableAttribute> Members

		/// <summary>
		/// foreach on a NamedArgument variable binds to this non-generic method, so items come as
		/// object unless the loop variable is typed.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return FavoriteColor.GetEnumerator();
		}

		IEnumerator<TableAttribute> IEnumerable<TableAttribute>.GetEnumerator()
		{
			return FavoriteColor.GetEnumerator();
		}

		#endregion

	}
}
