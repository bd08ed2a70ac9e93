/*
 * Prepares report bands over the template sheet held in OldOffset and lays out their sheet area
 * before filling. RenderControl scans each band's cells after its children's and parses them into
 * TOneCellValue objects kept per row, skipping cells a child band owns. ContainsValue moves tagged
 * hyperlinks into the band. GetCategory and SetJMC find the deepest band that wholly holds each
 * drawing object and parse its tagged text. CreateWikiPage starts filling through ShowNoMeetings,
 * which clears empty bands or inserts copies per record, then writes values, then trims a trailing
 * row or column.
 */
using System;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Render;

#pragma warning disable 0612

namespace FlexCel.Report
{
	partial class FlexCelReport
	{
		/// <summary>
		/// Returns true when the cell at row C, column B lies inside any band of N, also searching
		/// a band's children when GetHttpClient() is true; callers use it to leave a child band's
		/// cells to that child.
		/// </summary>
		private static bool RowSeparator(TBandList N, int C, int B)
		{
			for (int A = N.Count, D = 0; D < A; D++)
			{
				if (N[D].Range.HasRow(C) && N[D].Range.HasCol(B))
				{
					return true;
				}

				if (N[D].GetHttpClient() && RowSeparator(N[D].Children, C, B)){ 
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Builds F.FOrdinal, one Desaturate per template row, children first. N is shared across
		/// the whole recursion: once a LiteralSingle cell sets it, later values are disposed
		/// instead of stored, and comments and hyperlinks are no longer collected.
		/// </summary>
		internal void RenderControl(TBand F, bool D, ref bool N, TDeferredActionList B)
		{
			// DataOnly ranges get an empty row list and are never scanned.
			if (F.TagType == TBandType.DataOnly)
			{
				F.FOrdinal = FlexCel.Core.ValidateResult.GetStringIndex<Desaturate>();
				return;
			}

			for (int A = F.Children.Count, S = 0; S < A; S++)
			{
				RenderControl(F.Children[S], false, ref N, B);
			}

			TSheetEndSettings H = new TSheetEndSettings();
			
			int E = F.Range.RowCount;

			// A negative row or column count raises ErrInvalidRangeRef with the band's tag.
			if (E < 0 || F.Range.ColCount < 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidRangeRef, F.Tag);	
			}

			// The row count is capped at OldOffset.RowCount, so a 10-row band over a sheet
			// reporting 6 rows gets 6 entries.
			E = Math.Min(E, OldOffset.RowCount);

			F.FOrdinal = new Desaturate[E];
			for (int G = 0; G < E; G++)
			{
				int I = F.Range.Top + G;

				int R = OldOffset.ColCountInRow(I);
				F.FOrdinal[G] = new Desaturate();
				Desaturate L = F.FOrdinal[G];
				// Sized for every cell of the row; only the first InsertionIndex slots are filled,
				// in column order.
				L.VIRTUAL = new TOneCellValue[R];
				// J is the change in the row's cell count from writing values, so Q = C - J stays
				// on the next unvisited index. Example: R = 5, and a write at C = 3 leaves 4
				// cells, so J = 1 and C = 4 reads index 3.
				int J = 0;
				for (int C = 1; C <= R; C++)
				{
					int Q = C - J;
					int K = OldOffset.ColFromIndex(I, Q);
					// Cells come in column order, so cells left of the band are skipped and the
					// first one past its right edge ends the row.
					if (K < F.Range.Left)
					{
						continue;
					}

					if (K > F.Range.Right)
					{
						break;
					}

					if (RowSeparator(F.Children, I, K))
					{
						continue;
					}

					int O = -1;
					try
					{
						object T = OldOffset.GetCellValueIndexed(I, Q, ref O);
						TOneCellValue P = ToNativeColor(T, O, F, I, K);
						// A LiteralSingle value is evaluated now at zero-based row and column I -
						// 1, K - 1, and its result replaces the template cell instead of being
						// stored.
						if (P.LiteralSingle)
						{
							N = true;

							TReportValue W;
							TFormatRangeList parameterTree;
							TFormatRangeList nestingCount;
							CompileStub(B, H, out W, out parameterTree, out nestingCount);

							P.Evaluate(I - 1, K - 1, 0, 0, W);

							OldOffset.SetCellValue(I, K, W.Value);
							J = R - OldOffset.ColCountInRow(I);

							FindInnerType(0, 0, parameterTree, nestingCount);
							P.Dispose();
						}
						else
						{
							// Once any LiteralSingle cell has set N, every later value is disposed
							// rather than stored. A value is also dropped when it has exactly one
							// part and that part is a constant holding a TFormula.
							if (!N && (P.Count != 1 || P[0].ValueType != TValueType.Const || !(((EqualityUnit)P[0]).EventAccepted is TFormula)))
							{ 
								// AfterInsertion keeps the column K the value came from.
								P.AfterInsertion = K;
								L.VIRTUAL[L.InsertionIndex] = P;
								L.InsertionIndex++;
							}
							else
							{
								P.Dispose();
							}
						}
					}
					catch (Exception ex)
					{
						// A failure on one cell goes to ParseStatement with its row and column;
						// the scan continues if that returns.
						ParseStatement(I, K, ex);
					}
				}

				if (!N)
				{
					// One slot per comment in the row; each kept comment goes to index C - 1, so
					// slots for comments outside the band or in a child band stay null.
					L.TimeZoneLabel = new TOneCellValue[OldOffset.CommentCountRow(I)];
					for (int C = 1; C <= L.TimeZoneLabel.Length; C++)
					{
						int M = OldOffset.GetCommentRowCol(I, C);
						if (M >= F.Range.Left && M <= F.Range.Right)
						{
							if (RowSeparator(F.Children, I, M))
							{
								continue;
							}
							TOneCellValue P = ToNativeColor(OldOffset.GetCommentRow(I, C), -1, F, I, M);
							P.AfterInsertion = M;

							L.TimeZoneLabel[C - 1] = P;
						}
					}
				}
			}

			// Hyperlinks are collected only if no LiteralSingle cell was met in this band or its
			// children.
			if (!N)
			{
				ContainsValue(F);
			}
		}

		/// <summary>
		/// Moves each tagged hyperlink whose top-left cell lies in band B, outside its child bands,
		/// into B.Canonicalizer, with its parsed text, text mark and hint and its index E.
		/// </summary>
		private void ContainsValue(TBand B)
		{
			TXlsCellRange F = B.Range;
			for (int E = OldOffset.HyperLinkCount; E > 0; E--)
			{
				THyperLink D = OldOffset.GetHyperLink(E);
				if (D != null)
				{
					string C = InSearch2(D.Text);
					string A = InSearch2(D.Hint);
					string M = InSearch2(D.TextMark);

					// A link is skipped when none of its text, hint or text mark contains the tag
					// opener after InSearch2.
					bool G = C.IndexOf(ReportTag.StrOpen, StringComparison.Ordinal) < 0;
					bool L = A.IndexOf(ReportTag.StrOpen, StringComparison.Ordinal) < 0;
					bool K = M.IndexOf(ReportTag.StrOpen, StringComparison.Ordinal) < 0;

					if (G && L && K)
					{
						continue;
					}

					TXlsCellRange J = OldOffset.GetHyperLinkCellRange(E);
					// Only the top-left cell decides membership; a link reaching past the band
					// still belongs to it.
					if (F.HasCol(J.Left) && F.HasRow(J.Top))
					{
						if (RowSeparator(B.Children, J.Top, J.Left))
						{
							continue;
						}

						if (B.Canonicalizer == null)
						{
							B.Canonicalizer = new DifferentItem();
						}

						B.Canonicalizer.AddTarget(D, J, ReadAllForward(C, -1, B), ReadAllForward(M, -1, B), ReadAllForward(A, -1, B), E);
						// The template's link goes: the band copies would carry it beside the filled link
						// each copy adds. Walking down keeps the indexes still to visit.
						OldOffset.DeleteHyperLink(E);
					}
				}
			}
		}

		#region Data Preview
		/// <summary>
		/// Offers every drawing object on the sheet, indexes 1 to ObjectCount, to SetJMC against
		/// band B.
		/// </summary>
		internal void GetCategory(TBand B)
		{
			// The flag is reset on every call and only set here for DataOnly ranges. SetJMC may
			// also set it for objects inside such a range.
			B.SetEnabled(false);
			if (B.TagType == TBandType.DataOnly)
			{
				B.SetEnabled(true);
			}

			for (int F = OldOffset.ObjectCount, A = 1; A <= F; A++)
			{
				TShapeProperties E = OldOffset.GetObjectProperties(A, true);
				SetJMC(B, A, E);
			}
		}

		/// <summary>
		/// Top row of the shape's anchor; with no anchor but more than one child whose first is a
		/// group, that child's anchor is used; otherwise -1.
		/// </summary>
		private static int AssertField(TShapeProperties I)
		{
			if (I.Anchor != null)
			{
				return I.Anchor.Row1;
			}

			if (I.ChildrenCount > 1 && I.Children(1).ShapeType == TShapeType.Group)
			{
				TClientAnchor E = I.Children(1).Anchor;
				if (E != null)
				{
					return E.Row1;
				}
			}

			return -1;
		}

		/// <summary>
		/// Same lookup as AssertField, giving the left column.
		/// </summary>
		private static int FieldTests(TShapeProperties K)
		{
			if (K.Anchor != null)
			{
				return K.Anchor.Col1;
			}

			if (K.ChildrenCount > 1 && K.Children(1).ShapeType == TShapeType.Group)
			{
				TClientAnchor J = K.Children(1).Anchor;
				if (J != null)
				{
					return J.Col1;
				}
			}

			return -1;
		}

		/// <summary>
		/// Same lookup as AssertField, giving the bottom row.
		/// </summary>
		private static int GetMemberList(TShapeProperties I)
		{
			if (I.Anchor != null)
			{
				return I.Anchor.Row2;
			}

			if (I.ChildrenCount > 1 && I.Children(1).ShapeType == TShapeType.Group)
			{
				TClientAnchor J = I.Children(1).Anchor;
				if (J != null)
				{
					return J.Row2;
				}
			}

			return -1;
		}

		/// <summary>
		/// Same lookup as AssertField, giving the right column.
		/// </summary>
		private static int SameContents(TShapeProperties F)
		{
			if (F.Anchor != null)
			{
				return F.Anchor.Col2;
			}

			if (F.ChildrenCount > 1 && F.Children(1).ShapeType == TShapeType.Group)
			{
				TClientAnchor E = F.Children(1).Anchor;
				if (E != null)
				{
					return E.Col2;
				}
			}

			return -1;
		}

		/// <summary>
		/// Returns true when object C lies wholly inside band B by all four corners; false lets the
		/// caller try the next sibling band.
		/// </summary>
		private bool SetJMC(TBand B, int A, TShapeProperties C)
		{
			TXlsCellRange E = B.Range;

			if (E.HasCol(FieldTests(C)) && E.HasRow(AssertField(C)) && E.HasCol(SameContents(C)) && E.HasRow(GetMemberList(C)))
			{
				if (B.TagType == TBandType.DataOnly)
				{
					B.SetEnabled(true);
					return true;
				}

				// Every band on the path is enabled even when a child takes the object, so
				// GetJMCStatus copies objects for all of them.
				B.Enabled = true;
				// The first child that wholly holds the object takes it, so tags are parsed only
				// at the deepest band reached this way.
				for (int F = B.Children.Count, D = 0; D < F; D++)
				{
					if (SetJMC(B.Children[D], A, C))
					{
						return true;
					}
				}

				//comments never support data preview report.
				if (C.ObjectType == TObjectType.Comment)
				{
					return true;
				}

				GetElementKey(B, A, C, 0);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Parses tags in shape B, then depth first in its children and, for a chart host control,
		/// in the chart's objects, all into band A; depth E above 10000 raises
		/// ErrTooManyNestedObjects.
		/// </summary>
		private void GetElementKey(TBand A, int C, TShapeProperties B, int E)
		{
			if (E > 10000)
			{
				FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);
			}

			GetStaticType(A, B);
			for (int F = 1; F <= B.ChildrenCount; F++)
			{
				GetElementKey(A, C, B.Children(F), E + 1);
			}

			if (B.ShapeType == TShapeType.HostControl && B.ObjectType == TObjectType.Chart)
			{
				ExcelChart I = OldOffset.GetChart(C, B.ObjectPath);
				if (I != null)
				{
					for (int D = 1; D <= I.ObjectCount; D++)
					{
						GetElementKey(A, C, I.GetObjectProperties(D, true), E + 1);
					}
				}
			}
		}

		/// <summary>
		/// Collects tags from the shape's text, three Unicode shape options and name into
		/// C.CommitByte.
		/// </summary>
		private void GetStaticType(TBand C, TShapeProperties B)
		{
			OpenWebsite(C, B.TextAsRichString(OldOffset));
			string E;
			if (B.ShapeOptions != null)
			{
				E = B.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
				OpenWebsite(C, (TRichString)E);
				E = B.ShapeOptions.AsUnicodeString(TShapeOption.wzDescription, null);
				OpenWebsite(C, (TRichString)E);
				E = B.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
				OpenWebsite(C, (TRichString)E);
			}

			string A = B.ShapeName;
			
			// Unlike text, a name counts only when it begins with the tag opener, and is stored
			// only if ReadAllForward returns a value.
			if (A != null && A.IndexOf(ReportTag.StrOpen, StringComparison.Ordinal) == 0)
			{
				TOneCellValue D = ReadAllForward(A, -1, C);
				if (D != null)
				{
					if (C.CommitByte == null)
					{
						C.CommitByte = new ScrollBox();
					}

					C.CommitByte[(TRichString)A] = D;
				}
			}
		}

		/// <summary>
		/// When A contains the tag opener anywhere, its parsed value is stored in J.CommitByte
		/// under A, even if the parse gives null.
		/// </summary>
		private void OpenWebsite(TBand J, TRichString A)
		{
			if (A != null && A.ToString().IndexOf(ReportTag.StrOpen, StringComparison.Ordinal) >= 0)
			{
				if (J.CommitByte == null)
				{
					J.CommitByte = new ScrollBox();
				}

				J.CommitByte[A] = ReadAllForward(A, -1, J);
			}
		}
		#endregion

		#region API
		/// <summary>
		/// Reports the fill phase, runs ComputeHashKey, then fills root band A at row and column
		/// offset 0.
		/// </summary>
		private void CreateWikiPage(TBand A, TSheetEndSettings B)
		{
			SelfId.SetPhase(FlexCelReportProgressPhase.FillData);

			ComputeHashKey(A);

			ShowNoMeetings(A, 0, 0, B);
		}

		/// <summary>
		/// Fills band E shifted by H rows and D columns; the three steps run in this order, and
		/// F.Objects, filled by GetJMCStatus, reaches StoreValue inside F.
		/// </summary>
		private void ShowNoMeetings(TBand E, int H, int D, TSheetEndSettings G)
		{
			TObjectIdList F = new TObjectIdList(0);

			GetJMCStatus(E, H, D, F.Objects);
			StoreValue(E, H, D, ref F, G);
			GetPort(E, H, D);
		}

		private void GetJMCStatus(TBand P, int I, int J, TExcelObjectList K)
		{
			P.InsertedRows = 0;
			P.InsertedCols = 0;
			P.StateExecuting = 0;
			P.Unprivileged = 0;
			P.MaxChunksCount = 0;

			P.StateLocked = new TBandGrowth(P.Range.Left + J);
			P.PreJitGrant = new TBandGrowth(P.Range.Top + I);

			TXlsCellRange Q = MakeParameter(P, I, J);

			// With no records, bands for which GetNegotiator holds are deleted with rows shifting
			// up or cleared in place; column bands go to GetMarshalInfo.
			if (P.RecordCount == 0)
			{
				if (GetNegotiator(P.TagType))
				{
					if (LookupSubject(P) == TDeleteEmptyBands.MoveRangeUp)
					{
						if (!P.HasInjectedBand)
						{
							// An injected band does not remove its rows.
							OldOffset.DeleteRange(Q, TFlxInsertMode.ShiftRangeDown);
							P.AddInsertedRows(-Q.RowCount, Q.Left, Q.Right, J);
						}
					}
					else
					{
						OldOffset.DeleteRange(OldOffset.ActiveSheet, OldOffset.ActiveSheet, Q, TFlxInsertMode.NoneDown, LookupSubject(P) == TDeleteEmptyBands.ClearDataAndFormats);
					}
				}
				else
				{
					GetMarshalInfo(P, I, Q);
				}
			}

			TRangeCopyMode O = TRangeCopyMode.OnlyFormulas;
			// Enabled is set by SetJMC when an object lies in the band; otherwise copies leave
			// objects out.
			if (!P.Enabled)
			{
				O = TRangeCopyMode.OnlyFormulasAndNoObjects;
			}

			int L = P.RecordsFromOrigin;

			if (GetNegotiator(P.TagType))
			{
                // The template holds the first record, so copies cover records past LastResponse +
                // 1. Example: L = 5, LastResponse = 0 inserts 4 copies at Q.Bottom + 1 and records
                // 4 * RowCount rows unless RowsNoInsert.
                if (L - P.LastResponse > 1)
                {
                    OldOffset.InsertAndCopyRange(Q, Q.Bottom + P.LastResponse + 1, Q.Left, L - P.LastResponse - 1, (TFlxInsertMode)P.TagType, O, null, 0, K);
                    if (P.TagType != TBandType.RowsNoInsert)
                    {
                        P.AddInsertedRows((L - P.LastResponse - 1) * Q.RowCount, Q.Left, Q.Right, J);
                    }

                    if (P.HasInjectedBand)
                    {
                        P.LastResponse = (L - 1) * Q.RowCount;
                    }
                }
			}
			else if (HasNewEndpoint(P.TagType) && L > 1 && L > P.LastResponse)
			{
				// A is -1 on the first layout so copies start right after the range. Example:
				// LastResponse = 0, L = 4 inserts 3 copies at Q.Right + 1; LastResponse = 2, L = 4
				// inserts 2 at Q.Right + 2 * ColCount.
				int A = P.LastResponse == 0 ? -1 : 0;
				OldOffset.InsertAndCopyRange(Q, Q.Top, Q.Right + P.LastResponse * Q.ColCount - A, L - P.LastResponse + A, (TFlxInsertMode)P.TagType, O, null, 0, K);
				if (P.TagType != TBandType.ColumnsNoInsert)
				{
					P.AddInsertedCols((L - P.LastResponse + A) * Q.ColCount, Q.Top, Q.Bottom, I);
				}

				if (P.HasInjectedBand)
				{
					P.LastResponse = L;
				}
			}

			// Objects in the range are gathered into K only for one record, or for an empty band
			// under ClearDataOnly.
			if (P.RecordCount == 1 || (P.RecordCount == 0 && LookupSubject(P) == TDeleteEmptyBands.ClearDataOnly))
			{
				OldOffset.GetObjectsInRange(Q, K);
			}
		}

		/// <summary>
		/// After values are written, removes one extra row or column beyond a band with
		/// TagIsNumeric set, when UpdateDataFrom(P) is true.
		/// </summary>
		private void GetPort(TBand P, int I, int J)
		{
			TXlsCellRange Q = MakeParameter(P, I, J);

			if (P.TagIsNumeric)
			{
				if (GetNegotiator(P.TagType))
				{
					if (UpdateDataFrom(P))
					{
						// The row just below the grown bottom is deleted across the band's
						// columns, and MaxChunksCount records that row.
						OldOffset.DeleteRange(new TXlsCellRange(Q.Bottom + P.InsertedRows + 1, Q.Left, Q.Bottom + P.InsertedRows + 1, Q.Right), TFlxInsertMode.ShiftRangeDown);
						P.AddInsertedRows(-1, Q.Left, Q.Right, J);
						P.MaxChunksCount = Q.Bottom + P.InsertedRows + 1;
					}
				}
				else
				{
					if (UpdateDataFrom(P))
					{
						// L is the offset past Q.Right; an injected band skips copies already laid
						// out. Example: LastResponse = 3, ColCount = 2 gives L = 5.
						int L = 1;
						if (P.HasInjectedBand && P.LastResponse > 0)
						{
							L += (P.LastResponse - 1) * Q.ColCount;
						}

						OldOffset.DeleteRange(new TXlsCellRange(Q.Top, Q.Right + P.InsertedCols + L, Q.Bottom, Q.Right + P.InsertedCols + L), TFlxInsertMode.ShiftRangeRight);
						P.AddInsertedCols(-1, Q.Top, Q.Bottom, I);
					}
				}
			}
		}

		/// <summary>
		/// Column counterpart of the empty-band handling: under MoveRangeUp the range is deleted
		/// with ShiftRangeRight only when NestedPointers(A) holds, recording ColCount columns
		/// removed; other modes clear it in place.
		/// </summary>
		private void GetMarshalInfo(TBand A, int C, TXlsCellRange B)
		{
			if (HasNewEndpoint(A.TagType))
			{
				if (LookupSubject(A) == TDeleteEmptyBands.MoveRangeUp)
				{
					if (NestedPointers(A))
					{
						OldOffset.DeleteRange(B, TFlxInsertMode.ShiftRangeRight);
						A.AddInsertedCols(-B.ColCount, B.Top, B.Bottom, C);
					}
				}
				else
				{
					OldOffset.DeleteRange(OldOffset.ActiveSheet, OldOffset.ActiveSheet, B, TFlxInsertMode.NoneRight, LookupSubject(A) == TDeleteEmptyBands.ClearDataAndFormats);
				}
			}
		}
		#endregion
	}
}
