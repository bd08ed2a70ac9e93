/*
 * Keeps a drawing object's cell anchor, meaning its start and end cells plus fractional offsets,
 * and keeps that anchor consistent when rows and columns change size, move, or are inserted.
 * Test1x1x2 and VerifyMembers load the anchor from a TClientAnchor or from an 18-byte record.
 * WriteBlob and TestOneMinute write it back out, and EnterStopped stops the end from preceding the
 * start after a load. EvaluateList turns the cells into positions stored in ContrastEffect, and
 * ArrayConstant later turns those positions back into cells, so ArrayConstant has nothing to
 * restore until EvaluateList has run. OnFinish and ResourceExists measure positions from cells,
 * while BindSetIndex and ConfirmtName walk columns or rows to turn a position back into a cell and
 * offset.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Blocks ChartFrame

	internal class ProxyBehavior: MvxFullBinding
	{
		/// <summary>
		/// Anchor flags. Only the low two bits select the anchor type (see TextAnchorConfig), and
		/// the whole value is written at offset 0 of the record.
		/// </summary>
		private int TheRouteData;
		/// <summary>
		/// As loaded by Test1x1x2, the inherited TabPage1 and FormPost are the start row and
		/// column, and BottomHeight and Completion are the end row and column. PowerSaver and Point
		/// are the row offsets, limited to 255 in the record. TemplateFunc and IsScavenged are the
		/// column offsets, limited to 1024.
		/// </summary>
		internal int BottomHeight;
		internal int Completion;
		internal int TemplateFunc;
		internal int PowerSaver;
		internal int IsScavenged;
        internal int Point;

		/// <summary>
		/// Loaded from the anchor's ChartCoords. When true, the cells are not measured against the
		/// sheet, and VerifyMembers reads them as signed 16-bit values.
		/// </summary>
		private bool AttributeRole;

        /// <summary>
        /// When set, DefineTypeDef and UpperCaseTest return false.
        /// </summary>
        internal bool PageUp;
		/// <summary>
		/// Copied to and from the anchor's Parmcount. It starts as LoginName1.
		/// </summary>
		private FlexCel.Core.SectionAuto NumOfMessages;
		/// <summary>
		/// Positions saved by EvaluateList for MoveAndDontResize and DontMoveAndDontResize anchors.
		/// It stays null until then, and ArrayConstant does nothing while it is null.
		/// </summary>
		private WriteCommit? ContrastEffect;

		#region Create and Compare

        /// <summary>
        /// Sets only NumOfMessages and AttributeRole. The cells are filled later by Test1x1x2 or
        /// VerifyMembers.
        /// </summary>
        internal ProxyBehavior( TDrawingRecordHeader wb, TDrawingGroupCache db, TDrawingContext? objStreamSize, TContainerRecord ws, bool chartCoords) :
            base(wb, db, objStreamSize, ws )
		{
			NumOfMessages = FlexCel.Core.SectionAuto.LoginName1;
			AttributeRole = chartCoords;
		}

		/// <summary>
		/// Loads the anchor without a sheet, so Test1x1x2 stores no positions. Positions are
		/// computed only afterwards, and only when readLists is true and pl is given.
		/// </summary>
		internal static ProxyBehavior ConfigureProxy(FlexCel.Core.TClientAnchor anchor, TDrawingRecordHeader wb, TDrawingGroupCache db, TDrawingContext? objStreamSize, TContainerRecord ws, TSheet? pl, bool readLists, bool chartCoords)
		{
			ProxyBehavior result = new ProxyBehavior(wb, db, objStreamSize, ws, chartCoords);

			result.Test1x1x2(anchor, null);
            result.NumOfMessages = anchor.Parmcount;
		result.ExtensionsOnly = result.OsFlavor;

			if (readLists && pl != null) result.EvaluateList(pl);
			return result;
		}

		#endregion
        /// <summary>
        /// Starts from the base class's copy, moved by wordOffset rows and bitOfs columns. Unless
        /// the object uses chart coordinates, both corners are shifted. The copy gets its own
        /// ContrastEffect from GetHttpHandler, and, for anything but a comment, it is re-anchored
        /// on the destination sheet so that its stored size applies there.
        /// </summary>
        protected override TDrawingRecord GetTestBitmap(int wordOffset, int bitOfs, TDrawingContext workbook, TDrawingGroupCache sheet, TCopyContext shFmla)
		{
			ProxyBehavior result = (ProxyBehavior)base.GetTestBitmap(wordOffset, bitOfs, workbook, sheet, shFmla);
            result.ToDocument();
			((TShapeContainer)result.TheContentType).MethodCache = result;

			if (!AttributeRole)
			{
				result.TabPage1 += wordOffset;
				result.FormPost += bitOfs;
				result.BottomHeight += wordOffset;
				result.Completion += bitOfs;
			}

			if (ContrastEffect != null)
			{
				result.ContrastEffect = (WriteCommit?)ContrastEffect.GetHttpHandler();
			}

			if (!EnumDiffNumber()) result.ArrayConstant(shFmla.IoDispatcher);
			return result;
		}
		#region Protected Methods

		/// <summary>
		/// True only when TheContentType is a TShapeContainer whose TexCoords record gives an
		/// object of type Comment. Callers use this to leave comments out of re-anchoring.
		/// </summary>
		public override bool EnumDiffNumber()
		{
			if (!(TheContentType is TShapeContainer doc)) return false;
            return (doc.TexCoords?.ToRegex().ObjType == TObjectType.Comment);
		}

		#endregion Protected Methods

		#region Binary

		/// <summary>
		/// Writes the 18-byte record: 2*(1 + 4*2) is one flags word plus eight words. The offsets
		/// are 0 flags, 2 FormPost, 4 TemplateFunc, 6 TabPage1, 8 PowerSaver, 10 Completion, 12
		/// IsScavenged, 14 BottomHeight, 16 Point, the same ones VerifyMembers reads.
		/// </summary>
		internal override byte[] TestOneMinute(TSheet? readLists)
		{
			byte[] result = new byte[2*(1 + 4*2)];
            FlexCel.Core.ByteArrayConverter.SetUInt16(result, 0, TheRouteData);

			int row1 = this.TabPage1;
			int row2 = this.BottomHeight;
			int col1 = this.FormPost;
			int col2 = this.Completion;
			// The local names swap axes: dy1 holds the column offset TemplateFunc, and dx1 holds
			// the row offset PowerSaver.
			int dy1 = this.TemplateFunc;
			int dx1 = this.PowerSaver;
			int dy2 = this.IsScavenged;
            int dx2 = this.Point;

			if (AttributeRole)
			{
				TIndexChecks.LoadGeometry(ref row1, ref dx1);
				TIndexChecks.LoadGeometry(ref col1, ref dy1);
				TIndexChecks.LoadGeometry(ref row2, ref dx2);
				TIndexChecks.LoadGeometry(ref col2, ref dy2);
			}
			else
			{
				TIndexChecks.ToLinkedList(row1);
				int precisionIterations = col1;
				// A start column of 256 is passed to BuildPartial as 255.
				if (precisionIterations == 256) precisionIterations--;
				TIndexChecks.BuildPartial(precisionIterations);

				// Fits the end into the 65535-row and 255-column limits before the end cell is
				// passed to the calls below.
				ScrollIntoView(readLists, ref row1, ref row2, ref col1, ref col2, ref dy1, ref dx1, ref dy2, ref dx2);
				
				TIndexChecks.ToLinkedList(row2);
				TIndexChecks.BuildPartial(col2);
			}

			FlexCel.Core.ByteArrayConverter.SetUInt16(result, 2, col1);
			FlexCel.Core.ByteArrayConverter.SetUInt16(result, 4, dy1);

			FlexCel.Core.ByteArrayConverter.SetUInt16(result, 6, row1);
			FlexCel.Core.ByteArrayConverter.SetUInt16(result, 8, dx1);
			FlexCel.Core.ByteArrayConverter.SetUInt16(result, 10, col2);
			FlexCel.Core.ByteArrayConverter.SetUInt16(result, 12, dy2);
			FlexCel.Core.ByteArrayConverter.SetUInt16(result, 14, row2);
			FlexCel.Core.ByteArrayConverter.SetUInt16(result, 16, dx2);

			return result;
		}

        /// <summary>
        /// When the end row passes 65535, the object is pinned to the last row. With a sheet, pos1
        /// - pos2 is the negated height from start to end, both measured from TabPage1.
        /// ConfirmtName walks that far back from row 65536 to find a new start row and offset,
        /// which keeps the height. The end becomes row 65535 with offset 255. Columns follow the
        /// same steps from column 256, ending at column 255 with offset 1024. Without a sheet, only
        /// the end is clamped.
        /// </summary>
        private void ScrollIntoView(TSheet? readLists, ref int row1, ref int row2, ref int col1, ref int col2, ref int dy1, ref int dx1, ref int dy2, ref int dx2)
        {
            if (row2 > 65535)
            {
                if (readLists != null)
                {
                    long pos1;
                    long pos2;
                    ResourceExists(readLists, TabPage1, TabPage1, PowerSaver, out pos1);
                    ResourceExists(readLists, TabPage1, BottomHeight, Point, out pos2);

                    long drr2;
                    ConfirmtName(readLists, 65536, false, pos1 - pos2,
                        out row1,
                        out dx1,
                        out drr2);
                }

                row2 = 65535;
                dx2 = 255;
            }
            if (col2 > 255)
            {
                if (readLists != null)
                {
                    long pos1;
                    long pos2;
                    OnFinish(readLists, FormPost, FormPost, TemplateFunc, out pos1);
                    OnFinish(readLists, FormPost, Completion, IsScavenged, out pos2);

                    long drc2;
                    BindSetIndex(readLists, 256, false, pos1 - pos2,
                        out col1,
                        out dy1,
                        out drc2);
                }

                col2 = 255;
                dy2 = 1024;
            }
        }

        #region Utilities
        /// <summary>
        /// Maps the low two bits of TheRouteData: 0 and 1 give MoveAndResize, 2 gives
        /// MoveAndDontResize, and 3 gives DontMoveAndDontResize.
        /// </summary>
        private TFlxAnchorType TextAnchorConfig
		{
			get
			{
				switch(TheRouteData & 3)
				{
					case 0:
					case 1:
						return TFlxAnchorType.MoveAndResize;
					case 3:
						return TFlxAnchorType.DontMoveAndDontResize;
					default:
						return TFlxAnchorType.MoveAndDontResize;
				}
			}
		}

        /// <summary>
        /// Gives the position of column stopLen plus multiplier/1024 of its width, measured from
        /// the start of column applyName. Each whole column counts its RunAsPrompt width times
        /// 1024. When stopLen lies left of applyName, the second loop subtracts columns instead.
        /// Example: with widths of 64, applyName 0, stopLen 2 and multiplier 512, the result is
        /// 64*1024 + 64*1024 + 64*512 = 163840.
        /// </summary>
        private void OnFinish(TSheet ppl, int applyName, int stopLen, int multiplier, out long width)
		{
			width = 0;

			for (int i = applyName; i < stopLen; i++) width += ppl.RunAsPrompt(i, true) * 1024;
			for (int i = applyName; i > stopLen; i--) width -= ppl.RunAsPrompt(i - 1, true) * 1024 ;
			width += ppl.RunAsPrompt(stopLen, true) * multiplier;
		}

        /// <summary>
        /// Vertical counterpart of OnFinish. It takes OnModulesAdded for rows lastv4 to gotoPhase,
        /// then adds the SerializeXNode height of row gotoPhase times delta for the offset inside
        /// that row.
        /// </summary>
        private void ResourceExists(TSheet cl, int lastv4, int gotoPhase, int delta, out long height)
		{
			height = cl.OnModulesAdded(lastv4, gotoPhase);
            height += cl.SerializeXNode(gotoPhase, true) * delta;
		}

        /// <summary>
        /// Inverse of OnFinish. It finds the column and 0–1024 offset lying width units from the
        /// start of column runIn, and returns in endWidth the position where that column starts.
        /// With showresult, the column stays runIn. Example: runIn 0, widths of 10 (10240 per
        /// column) and width 25000. The walk passes 0, 10240 and 20480, then stops at 30720, so the
        /// column is 2, endWidth is 20480 and the offset is round(4520/10) = 452.
        /// </summary>
        private void BindSetIndex(TSheet fpl, int runIn, bool showresult, long width, out int lastv4, out int action, out long endWidth)
		{
			int curA = runIn;
			long targetPosPixels = 0;
			long lastTargetPosPixels = 0;
			if (showresult)
			{
				lastv4 = runIn;
			}
			else if (width < 0)
			{
				// For a negative width, the walk moves left and stops at column 0 or at the first
				// column start at or left of the target.
				while (curA > 0 && targetPosPixels > width)
				{
					targetPosPixels -= fpl.RunAsPrompt(curA - 1, true) * 1024;
					lastTargetPosPixels = targetPosPixels;
					curA--;
				}

				lastv4 = curA;
			}
			else
			{
				// Continues while the next column start is at or before the target, so the result
				// is the last column starting at or before width. Max_Columns bounds the walk.
				while(curA <= FlxConsts.Max_Columns && targetPosPixels <= width)
				{
					lastTargetPosPixels = targetPosPixels;
					targetPosPixels += fpl.RunAsPrompt(curA, true) * 1024;
					curA++;
				}

				lastv4 = curA - 1;
			}

			endWidth = lastTargetPosPixels;
			
			// A negative column gives column 0 with offset 0.
			if (lastv4 < 0) 
			{
				lastv4 = 0;
				action = 0;
				return;
			}

			double lastRow1To2 = fpl.RunAsPrompt(lastv4, true);
			// A column of zero or negative width gets offset 0, which avoids dividing by it. All
			// other offsets are clamped to 0–1024 below.
			if (fpl.RunAsPrompt(lastv4, true) <= 0)
				action = 0;
			else
				action = (int)System.Math.Round((width - lastTargetPosPixels) / lastRow1To2);


			if (action > 1024) 
				action = 1024;
			if (action < 0) 
				action = 0;
		}

        /// <summary>
        /// Row counterpart of BindSetIndex. Rows advance by their SerializeXNode height times 255,
        /// Max_Rows bounds the walk, and the offset is clamped to 0–255. Example: starting at row 0
        /// with heights of 20 (5100 per row) and height 8000, the result is row 1, width2 5100 and
        /// dx round(2900/20) = 145.
        /// </summary>
        private void ConfirmtName(TSheet pl, int posMove, bool scrollStorageDirection, long height, out int width0, out int dx, out long width2)
		{
			int curr = posMove;
			long targetPosTwips = 0;
			long lastTargetPosTwips = 0;
			if (scrollStorageDirection)
			{
				width0 = posMove;
			}
			else if (height < 0)
			{
				while (curr > 0 && targetPosTwips > height)
				{
					targetPosTwips -= pl.SerializeXNode(curr - 1, true) * 255;
					lastTargetPosTwips = targetPosTwips;
					curr--;
				}

				width0 = curr;
			}
			else
			{
				while(curr <= FlxConsts.Max_Rows && targetPosTwips <= height)
				{
					lastTargetPosTwips = targetPosTwips;
					targetPosTwips += pl.SerializeXNode(curr, true) * 255;
					curr++;
				}

				width0 = curr - 1;
			}

			width2 = lastTargetPosTwips;
			
			if (width0 < 0) 
			{
				width0 = 0;
				dx = 0;
				return;
			}


			double lastRow1To2 = pl.SerializeXNode(width0, true);
			if (pl.SerializeXNode(width0, true) <= 0)
				dx = 0;
			else
				dx = (int)System.Math.Round((height - width2)/lastRow1To2); 
			
			
			if (dx > 255) 
				dx = 255;
			if (dx < 0) 
				dx = 0;
		}
		#endregion Utilities

		/// <summary>
		/// Records positions for later re-anchoring, and MoveAndResize anchors store none.
		/// MoveAndDontResize stores positions relative to the start cell: X1 and Y1 are just the
		/// offsets inside it, and X2 and Y2 are the distances from its start to the end point.
		/// DontMoveAndDontResize stores absolute positions. Its starts are measured from column and
		/// row 0, and its ends, measured from the start cell, are shifted by the gap between the
		/// absolute start and the in-cell start.
		/// </summary>
		internal override void EvaluateList(TSheet dl)
		{
			if (AttributeRole) return;
			if (dl == null) return;
			base.EvaluateList(dl);
			TFlxAnchorType txtAnchor = TextAnchorConfig;
			switch (txtAnchor)
			{
				case TFlxAnchorType.MoveAndDontResize:
				{
					long posX1;
					long posX2;

					long posY1;
					long posY2;
					OnFinish(dl, FormPost, FormPost, TemplateFunc, out posX1);
					ResourceExists(dl, TabPage1, TabPage1, PowerSaver, out posY1);
					OnFinish(dl, FormPost, Completion, IsScavenged, out posX2);
					ResourceExists(dl, TabPage1, BottomHeight, Point, out posY2);
					ContrastEffect = new WriteCommit(TextAnchorConfig, posX1, posY1, posX2, posY2);
					break;
				}
				case TFlxAnchorType.DontMoveAndDontResize:
				{
					long posX1;
					long posX2;

					long posY1;
					long posY2;

					OnFinish(dl, 0, FormPost, TemplateFunc, out posX1);
					ResourceExists(dl, 0, TabPage1, PowerSaver, out posY1);

					long resX1;
					long resY1;
					OnFinish(dl, FormPost, FormPost, TemplateFunc, out resX1);
					ResourceExists(dl, TabPage1, TabPage1, PowerSaver, out resY1);

					OnFinish(dl, FormPost, Completion, IsScavenged, out posX2);
					ResourceExists(dl, TabPage1, BottomHeight, Point, out posY2);
					posX2 += (posX1 - resX1);
					posY2 += (posY1 - resY1);
					ContrastEffect = new WriteCommit(TextAnchorConfig, posX1, posY1, posX2, posY2);
					break;
				}
			}
		}

		/// <summary>
		/// Restores the stored positions after row or column sizes change. MoveAndDontResize keeps
		/// the start cell and recomputes its offset when that column or row has a size. It then
		/// walks from the start by the stored size plus the new start offset to find the end, and
		/// refreshes the stored positions. DontMoveAndDontResize walks from column and row 0 to the
		/// stored start, then from the start cell by the stored end minus the start cell's
		/// position.
		/// </summary>
		internal override void ArrayConstant(TSheet dl)
		{
			if (AttributeRole) return;
			if (dl == null) return;
			if (ContrastEffect == null) return;

			TFlxAnchorType txtAnchor = TextAnchorConfig;
			switch (txtAnchor)
			{
				case TFlxAnchorType.MoveAndDontResize:
				{
					int row1;
					int row2;
					int col1;
					int col2;
					long len;
					long sizeX = ContrastEffect.RemoveDevices - ContrastEffect.LBraceToken;
					long sizeY = ContrastEffect.AllLanguages - ContrastEffect.BindableWidth;

					if (dl.RunAsPrompt(FormPost, true) != 0)
					{
						// With showresult set, FormPost is kept, and TemplateFunc becomes
						// LBraceToken divided by that column's width.
						BindSetIndex(dl, FormPost, true, ContrastEffect.LBraceToken, out col1, out col2, out len);
						FormPost = col1;
						TemplateFunc = col2;
					}

					if (dl.SerializeXNode(TabPage1, true) != 0)
					{
						ConfirmtName(dl, TabPage1, true, ContrastEffect.BindableWidth, out row1, out row2, out len);
						TabPage1 = row1;
						PowerSaver = row2;
					}

					long dx1;
					OnFinish(dl, FormPost, FormPost, TemplateFunc, out dx1);
					long dy1;
					ResourceExists(dl, TabPage1, TabPage1, PowerSaver, out dy1);

					BindSetIndex(dl, FormPost, false, sizeX + dx1, out col1, out col2, out len);
					Completion = col1;
					IsScavenged = col2;

					ConfirmtName(dl, TabPage1, false, sizeY + dy1, out row1, out row2, out len);
					BottomHeight = row1;
					Point = row2;
					// Refreshes ContrastEffect so that the stored positions match the new cells.
					EvaluateList(dl);
					break;
				}
				case TFlxAnchorType.DontMoveAndDontResize:
				{
					int row1;
					int row2;
					int col1;
					int col2;
					long len;

					BindSetIndex(dl, 0, false, ContrastEffect.LBraceToken, out col1, out col2, out len);
					FormPost = col1;
					TemplateFunc = col2;

					long sizeX;
					// len is where column col1 starts, so RemoveDevices - len is the end measured
					// from col1.
					BindSetIndex(dl, col1, false, ContrastEffect.RemoveDevices - len, out col1, out col2, out sizeX);
					Completion = col1;
					IsScavenged = col2;

					ConfirmtName(dl, 0, false, ContrastEffect.BindableWidth, out row1, out row2, out len);
					TabPage1 = row1;
					PowerSaver = row2;

					long sizeY;
					ConfirmtName(dl, row1, false, ContrastEffect.AllLanguages - len, out row1, out row2, out sizeY);
					BottomHeight = row1;
					Point = row2;

					break;
				}
			}
		}
		#endregion

		#region Optimize
		/// <summary>
		/// Returns the anchor's positions measured from row connected and column hns + 1, which is
		/// the form TestDistinctD reads. With chart coordinates, the raw cells are returned
		/// instead.
		/// </summary>
		internal WriteCommit TestNew(TSheet wl, int connected, int hns)
		{
			if (AttributeRole) return new WriteCommit(TextAnchorConfig, FormPost, TabPage1, Completion, BottomHeight);
			long posX1;
			long posX2;
			long posY1;
			long posY2;
			
			OnFinish(wl, hns + 1, FormPost, TemplateFunc, out posX1);
			ResourceExists(wl, connected, TabPage1, PowerSaver, out posY1);
			OnFinish(wl, hns + 1, Completion, IsScavenged, out posX2);
			ResourceExists(wl, connected, BottomHeight, Point, out posY2);
			return new WriteCommit(TextAnchorConfig, posX1, posY1, posX2, posY2);
		}

		/// <summary>
		/// Sets the anchor from positions measured from row adjustLetter and column tn + 1, as
		/// TestNew produces them. Both corners are walked from that origin, not from each other.
		/// </summary>
		internal void TestDistinctD(WriteCommit hf, TSheet cl, int adjustLetter, int tn)
		{
			if (AttributeRole) return;
			
			int row1;
			int row2;
			int col1;
			int col2;
			long len;

			BindSetIndex(cl, tn + 1, false, hf.LBraceToken, out col1, out col2, out len);
			FormPost = col1;
			TemplateFunc = col2;

			ConfirmtName(cl, adjustLetter, false, hf.BindableWidth, out row1, out row2, out len);
			TabPage1 = row1;
			PowerSaver = row2;

			BindSetIndex(cl, tn + 1, false, hf.RemoveDevices, out col1, out col2, out len);
			Completion = col1;
			IsScavenged = col2;

			ConfirmtName(cl, adjustLetter, false, hf.AllLanguages, out row1, out row2, out len);
			BottomHeight = row1;
			Point = row2;
		}
		#endregion
		#region TClientAnchor compatibility

		/// <summary>
		/// Builds a TClientAnchor from the fields, passing TheRouteData as the anchor type and
		/// NumOfMessages as Parmcount.
		/// </summary>
		internal TClientAnchor WriteBlob()
		{
			return new TClientAnchor(AttributeRole, (TFlxAnchorType)TheRouteData, TabPage1, PowerSaver, FormPost, TemplateFunc, BottomHeight, Point, Completion, IsScavenged) { Parmcount = NumOfMessages }; 
		}

		/// <summary>
		/// Loads every field from anchor. With a sheet, positions are stored through EvaluateList,
		/// except for a comment, which returns before EnterStopped runs. In every other case,
		/// EnterStopped then normalizes the end.
		/// </summary>
		internal void Test1x1x2(FlexCel.Core.TClientAnchor anchor, TSheet? customXmlPart)
		{
            NumOfMessages = anchor.Parmcount;

            TheRouteData = (int)anchor.AnchorType;
            TabPage1 = anchor.Row1;
            PowerSaver = anchor.Dy1;
            BottomHeight = anchor.Row2;
            Point = anchor.Dy2;
            FormPost = anchor.Col1;
            TemplateFunc = anchor.Dx1;
            Completion = anchor.Col2;
            IsScavenged = anchor.Dx2;
            AttributeRole = anchor.ChartCoords;

			if (customXmlPart != null)
			{
				if (EnumDiffNumber()) return;
				EvaluateList(customXmlPart);
			}

			EnterStopped();
		}

		#endregion

		#region Adjusting
		/// <summary>
		/// Updates the cells when range is inserted or removed, shifting them by diffRow and
		/// diffCol times the range size. Objects ending above or left of the range, and chart
		/// coordinates, are left alone. The rest runs only when the context's LoginButton equals
		/// GotoRemoval, and forceMove treats the anchor as type 2.
		/// </summary>
		internal override void GetBottom(TXlsCellRange range, int diffRow, int diffCol, TCopyContext hyperlinkMap, bool forceMove)
		{
			if (AttributeRole) return;
			if (BottomHeight < range.Top ||
				Completion < range.Left) return;

			base.GetBottom(range, diffRow, diffCol, hyperlinkMap, forceMove);

			if (hyperlinkMap.LoginButton != hyperlinkMap.GotoRemoval) return;

			int textAnchor = TheRouteData;
			if (forceMove) textAnchor = 2;

			switch(textAnchor & 3)
			{
				// Each corner moves on its own, so the object can stretch or shrink. An offset is
				// reset to 0 when its cell would land before the range start. Example: TabPage1
				// 10, diffRow -1, RowCount 5 and Top 8 give end 5, which is before 8. PowerSaver
				// becomes 0, and the row goes through AddClamped with range.Top as its lower
				// argument.
				case 0: //MoveAndResize
				{
					if (TabPage1 >= range.Top && FormPost >= range.Left && FormPost <= range.Right)
					{
						int end = TabPage1 + diffRow * range.RowCount;
						TabPage1 = FlexCel.Core.ByteArrayConverter.AddClamped(TabPage1, end - TabPage1, FlxConsts.Max_Rows, range.Top);
						if (end < range.Top) PowerSaver = 0;
					}
					if (FormPost >= range.Left && FormPost <= range.Right)
					{
						int end = BottomHeight + diffRow * range.RowCount;
						BottomHeight = FlexCel.Core.ByteArrayConverter.AddClamped(BottomHeight, end - BottomHeight, FlxConsts.Max_Rows, range.Top);
						if (end < range.Top) Point = 0;
					}

					if (FormPost >= range.Left && TabPage1 >= range.Top && TabPage1 <= range.Bottom)
					{
						int end = FormPost + diffCol * range.ColCount;
						FormPost = FlexCel.Core.ByteArrayConverter.AddClamped(FormPost, end - FormPost, FlxConsts.Max_Columns, range.Left);
						if (end < range.Left) TemplateFunc = 0;
					}
						
					if (TabPage1 >= range.Top && TabPage1 <= range.Bottom)
					{
						int end = Completion + diffCol * range.ColCount;
						Completion = FlexCel.Core.ByteArrayConverter.AddClamped(Completion, end - Completion, FlxConsts.Max_Columns, range.Left);
						if (end < range.Left) IsScavenged = 0;
					}
					return;
				}
				case 1:
				case 2: //MoveAndDontResize
				{
					// The start moves first, then the end moves by the start's actual change, so
					// the size in cells is kept even when the start is clamped.
					if ((TabPage1 >= range.Top && FormPost >= range.Left && FormPost <= range.Right) || forceMove)
					{
						int startTabPage1 = TabPage1;
						TabPage1 = FlexCel.Core.ByteArrayConverter.AddClamped(TabPage1, diffRow * range.RowCount, FlxConsts.Max_Rows, range.Top);
						BottomHeight = FlexCel.Core.ByteArrayConverter.AddClamped(BottomHeight, TabPage1 - startTabPage1, FlxConsts.Max_Rows, TabPage1);
					}

					if ((FormPost >= range.Left && TabPage1 >= range.Top && TabPage1 <= range.Bottom) || forceMove)
					{
						int startTemplateFunc = FormPost;
						FormPost = FlexCel.Core.ByteArrayConverter.AddClamped(FormPost, diffCol * range.ColCount, FlxConsts.Max_Columns, range.Left);
						Completion = FlexCel.Core.ByteArrayConverter.AddClamped(Completion, FormPost - startTemplateFunc, FlxConsts.Max_Columns, FormPost);
					}

                    // Decides whether ArrayConstant should restore the stored size. It is skipped
                    // in four cases: when the range spans whole rows or columns and the object
                    // lies inside or past it; when rows shift and the object lies right of the
                    // range; when no rows shift and the object lies below it; and for comments.
                    var rowsExist = diffRow != 0;
					var colsExist = range.Left <= 0 && range.Right >= FlxConsts.Max_Columns || range.Top <= 0 && range.Bottom >= FlxConsts.Max_Rows;
					var rowsInsideRange = TabPage1 >= range.Top && BottomHeight <= range.Bottom && FormPost >= range.Left && Completion <= range.Right;
					var rowsOutsideRange = TabPage1 > range.Bottom && BottomHeight < FlxConsts.Max_Rows;
					var columnsOutsideRange = FormPost > range.Right && Completion < FlxConsts.Max_Columns;

					if (colsExist && (rowsInsideRange || columnsOutsideRange || rowsOutsideRange)) break;
					if (!colsExist && rowsExist && columnsOutsideRange) break;
					if (!rowsExist && rowsOutsideRange) break;
					if (EnumDiffNumber()) break;
					ArrayConstant(hyperlinkMap.IoDispatcher);
					break;
				}
				case 3: //DontResizeOrMove
				{
					// Anchors that neither move nor resize are re-anchored to their stored
					// positions, unless they are comments.
					if (EnumDiffNumber()) break;
					ArrayConstant(hyperlinkMap.IoDispatcher);
					break;
				}
			}
		}
		#endregion

		#region Hyperlinks
		/// <summary>
		/// Shifts both corners by startingRow and startingCol for anchors that move with cells.
		/// DontMoveAndDontResize anchors, chart coordinates, and contexts whose LoginButton differs
		/// from GotoRemoval stay unchanged.
		/// </summary>
		internal void HasObjectType(int startingRow, int startingCol, TCopyContext wfr)
		{
			if (AttributeRole) return;
            if (wfr.LoginButton != wfr.GotoRemoval) return;
			switch (TextAnchorConfig)
			{
				case TFlxAnchorType.MoveAndResize:
				case TFlxAnchorType.MoveAndDontResize:
					TabPage1 = FlexCel.Core.ByteArrayConverter.AddClamped(TabPage1, startingRow, FlxConsts.Max_Rows, 0);
					BottomHeight = FlexCel.Core.ByteArrayConverter.AddClamped(BottomHeight, startingRow, FlxConsts.Max_Rows, 0);

					FormPost = FlexCel.Core.ByteArrayConverter.AddClamped(FormPost, startingCol, FlxConsts.Max_Columns, 0);
					Completion = FlexCel.Core.ByteArrayConverter.AddClamped(Completion, startingCol, FlxConsts.Max_Columns, 0);
					break;
			}
		}
		#endregion
		#region IXlsObject Members

		#region Compare

		/// <summary>
		/// Returns -1 for any record that is not a ProxyBehavior, then uses the base comparison.
		/// After that it compares flags, start row, start column, end row, end column, the four
		/// offsets and AttributeRole, in that order.
		/// </summary>
		internal override int HasExplicit(TDrawingRecord cp)
		{
			if (!(cp is ProxyBehavior b)) return -1;
			int result = base.HasExplicit(cp);
			if (result != 0) return result;

            result = TheRouteData.CompareTo(b.TheRouteData);
			if (result != 0) return result;
			result = TabPage1.CompareTo(b.TabPage1);
			if (result != 0) return result;
			result = FormPost.CompareTo(b.FormPost);
			if (result != 0) return result;
			result = BottomHeight.CompareTo(b.BottomHeight);
			if (result != 0) return result;
			result = Completion.CompareTo(b.Completion);
			if (result != 0) return result;
			result = TemplateFunc.CompareTo(b.TemplateFunc);
			if (result != 0) return result;
			result = PowerSaver.CompareTo(b.PowerSaver);
			if (result != 0) return result;
			result = IsScavenged.CompareTo(b.IsScavenged);
			if (result != 0) return result;
			result = Point.CompareTo(b.Point);
			if (result != 0) return result;
			result = AttributeRole.CompareTo(b.AttributeRole);
			if (result != 0) return result;

			return 0;
		}
		#endregion
		/// <summary>
		/// Reads the layout written by TestOneMinute, with upper limits of 65535 for the flags and
		/// cells, 1024 for column offsets and 255 for row offsets.
		/// </summary>
		internal override void VerifyMembers(byte[] cellData)
		{
			int off = cellData.Length;
            CompileFormat(ref TheRouteData, cellData, 0, 65535, off);
            CompileFormat(ref FormPost, cellData, 2, 65535, off);
            CompileFormat(ref TemplateFunc, cellData, 4, 1024, off);
            CompileFormat(ref TabPage1, cellData, 6, 65535, off);
            CompileFormat(ref PowerSaver, cellData, 8, 255, off);
            CompileFormat(ref Completion, cellData, 10, 65535, off);
            CompileFormat(ref IsScavenged, cellData, 12, 1024, off);
            CompileFormat(ref BottomHeight, cellData, 14, 65535, off);
            CompileFormat(ref Point, cellData, 16, 255, off);
			if (AttributeRole)
			{
				// Chart coordinates are signed, so a stored 65535 becomes -1.
				TabPage1 = (short)TabPage1;
				FormPost = (short)FormPost;
				BottomHeight = (short)BottomHeight;
				Completion = (short)Completion;
			}
			EnterStopped();
		}

		/// <summary>
		/// On each axis, stops the end from preceding the start by comparing the cell first and the
		/// offset second; if the end comes first, it collapses onto the start. Example: row 5
		/// offset 100 to row 5 offset 50 becomes row 5 offset 100 to row 5 offset 100.
		/// </summary>
		private void EnterStopped()
		{
			if (BottomHeight < TabPage1 || (BottomHeight == TabPage1 && Point < PowerSaver)) {BottomHeight = TabPage1; Point = PowerSaver; }
			if (Completion < FormPost || (Completion == FormPost && IsScavenged < TemplateFunc)) {Completion = FormPost; IsScavenged = TemplateFunc; }
		}

		/// <summary>
		/// hmm reports whether the object lies wholly inside rows charOfst–miter and columns
		/// sortColor–koiMode, and it is set to true for chart coordinates. The result is true only
		/// for objects inside those bounds whose type bits are 0 or 2, or 3 when genName is set. It
		/// is false when PageUp is set.
		/// </summary>
		internal override bool UpperCaseTest(bool genName, int charOfst, int miter, int sortColor, int koiMode, out bool hmm)
		{
			if(AttributeRole)
			{
				hmm = true;
				return false;
			}

			hmm = TabPage1 >= charOfst && BottomHeight <= miter && FormPost >= sortColor && Completion <= koiMode;
			if (PageUp) return false;

			return ((TheRouteData & 3) == 0 || (TheRouteData & 3) == 2 || (genName && (TheRouteData & 3) == 3)) && hmm;
		}

		/// <summary>
		/// True when the object lies wholly inside the given rows and columns and its anchor is not
		/// DontMoveAndDontResize. False for chart coordinates or when PageUp is set.
		/// </summary>
		internal override bool DefineTypeDef(int startingRow, int endingRow, int leftCol, int rightCol)
		{
			if (AttributeRole) return false;
			if (PageUp) return false;
			return TextAnchorConfig != TFlxAnchorType.DontMoveAndDontResize && TabPage1 >= startingRow && BottomHeight <= endingRow &&
				FormPost >= leftCol && Completion <= rightCol;
		}
        #endregion
	}

	#endregion
}
