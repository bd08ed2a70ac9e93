using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Handles Drawing of Charts. 
	/// Every tick mark, grid, labels it's here.
	/// </summary>
	internal partial class RatioOps: ParentType
	{
		#region Privates
		/// <summary>
		/// Timestamp must stay sorted because WithOptional searches it with BinarySearch. The major
		/// positions are first only recorded, then the minor grid is drawn while skipping them, and
		/// last the list is cleared and the major grid is drawn over the minor lines.
		/// </summary>
		private void MakeMemberName(ListItem ParamLength, RpcTypes Nonce, RpcTypes Format, double LineNoOption, List<double> Timestamp, bool UnknownGse2)
		{
			// An axis without VECTOR set gets no grid, and neither does one with both Padlock and
			// PointerHover set.
			if (!Nonce.VECTOR)
				return;
			if (Nonce.Padlock && Nonce.PointerHover) 
				return;
				
             
            // This is the recording pass: Comparison is false, so WithOptional inserts the major
            // positions into Timestamp without drawing anything.
            if (Nonce.StateReadOnly != null && Nonce.StateReadOnly.MajorGridLines != null) 
			{
				using (TUIPen borderColor = SourceFor(Nonce.StateReadOnly))
				{
                    if (borderColor != null)
                        WithOptional(ParamLength, borderColor, ParamLength.ColonAssign, ParamLength.ColonAssign, Nonce, Format, Nonce.MultiLine, LineNoOption, Timestamp, UnknownGse2,
						             Nonce.VerFEBuild, false, false, TaskCheckpoint.StackTraces);
				}
			}

			//Let's treat the minor grid as if it were major, and if there are intersections use the 
			//major grid border color.
			if (Nonce.StateReadOnly != null && Nonce.StateReadOnly.MinorGridLines != null) 
			{
			    // The minor pass uses its own pen, step BlendOp and units Unused; Orders is true,
			    // so when FManaged is set every minor position is drawn, even where a major one
			    // was recorded.
			    using(TUIPen minorBorderColor = GetIdAsync(Nonce.StateReadOnly))
			    {
			        if (minorBorderColor != null)
			            WithOptional(ParamLength, minorBorderColor, ParamLength.ColonAssign, ParamLength.ColonAssign, Nonce, Format, Nonce.BlendOp, LineNoOption, Timestamp, UnknownGse2,
			                         Nonce.Unused, true, true, TaskCheckpoint.StackTraces);
			    }
			}

            // The major grid goes last so its lines lie on top of the minor ones at shared
            // positions.
            if (Nonce.StateReadOnly != null && Nonce.StateReadOnly.MajorGridLines != null)
            {
				using (TUIPen borderColor = SourceFor(Nonce.StateReadOnly))
				{
                    if (borderColor != null)
                    {
						Timestamp.Clear(); //only read intersections from the (non minor) grid (minor grid is less important to exclude).
                        // With the list emptied, each major position is new to it, so each one is
                        // drawn; Timestamp ends holding the positions from this pass.
                        WithOptional(ParamLength, borderColor, ParamLength.ColonAssign, ParamLength.ColonAssign, Nonce, Format, Nonce.MultiLine, LineNoOption, Timestamp, UnknownGse2,
                             Nonce.VerFEBuild, true, false, TaskCheckpoint.StackTraces);
                    }
				}
            }
        }

		/// <summary>
		/// Walks positions along the axis and, when Comparison is true, draws a grid line at each.
		/// Data64 holds element values already taken and stays sorted because each new value is
		/// inserted at the complement of BinarySearch's result. A value already present is not
		/// drawn again unless Orders and FManaged are both set.
		/// </summary>
		private static void WithOptional(ListItem SimpleTxn, TUIPen Writer, TUIRectangle BoundQuery, TUIRectangle BoundCreate, RpcTypes Reader, RpcTypes BufTypeVarchar,
            double BufferOfCommands, double LineId, List<double> Data64, bool IncludeCmdPath, TDateUnits PI_noise, bool Comparison, bool Orders, TaskCheckpoint Session)
        {
            // A step of zero or less draws nothing.
            if (BufferOfCommands <= 0) return;

            double start;
            int inc;
            double w;
            double start2;
            GetHttpHandler(BoundCreate, Reader, BufferOfCommands, Orders, LineId, out start, out inc, out w, out start2);

            // GetHttpHandler leaves w at 0 for an empty step or a reversed range; a zero,
            // non-finite or wrong-signed spacing would never move toward the end, so the pass
            // stops here.
            if (double.IsNaN(w) || double.IsInfinity(w) || w == 0 || Math.Sign(w) != Math.Sign(inc)) return;

            double currentStart = start2;
            int i = 0;
            // Multiplying by inc makes one test serve both directions. Horizontally (inc 1) it
            // reads currentStart <= Right + SubStructInfo; vertically (inc -1, start = -Top) it
            // becomes currentStart >= Top - SubStructInfo, because screen y shrinks toward the
            // top.
            while (currentStart * inc <= start + SubStructInfo)
            {
                // element is the i-th tick's value (step 0.5 gives 0, 0.5, 1.0 …) and is the key
                // kept in Data64; for NoSpec axes it comes from XmlModeInfo.IsValidUrl, where the
                // cast truncates the step before multiplying, so a step of 2.7 gives 2 * i.
                double element = i * BufferOfCommands;
                if (Reader.NoSpec)
                    element = XmlModeInfo.IsValidUrl(Reader.FHasLongJmp, PI_noise, (int)BufferOfCommands * i, IncludeCmdPath);

                // A negative idx means the value is missing, and ~idx is where it keeps the list
                // sorted: searching 2 in [1, 3] returns ~1, so 2 is inserted at index 1.
                var idx = Data64.BinarySearch(element);

                if (Orders && Reader.FManaged)
                {
                    if (Comparison)
                        EnsureStopped(SimpleTxn, Writer, BoundQuery, BoundCreate, currentStart, Reader, BufTypeVarchar, Session);
                }
                else
                    if (idx < 0)
                    {
                        Data64.Insert(~idx, element);
                        if (Comparison)
                            EnsureStopped(SimpleTxn, Writer, BoundQuery, BoundCreate, currentStart, Reader, BufTypeVarchar, Session);
                    }

                i++;
                // Ldsflda bounds the loop even when the spacing is tiny.
                if (i > Ldsflda) break; //Just in case.

                // Each position is computed from start2 and the index i, not by adding w to the
                // previous one.
                currentStart = SetTables(ref BoundCreate, Reader, BufferOfCommands, LineId, IncludeCmdPath, inc, w, start2, i, PI_noise, Orders);
            }
        }

        /// <summary>
        /// Returns the screen position of element number RecentFile, counted from IdlePriority
        /// (start2). A NoSpec axis with a non-empty range is placed by value, an FManaged minor
        /// grid follows a block pattern, and anything else is evenly spaced by Pbody. Linting is
        /// the direction sign and SiteName the margin taken off both ends.
        /// </summary>
        private static double SetTables(ref TUIRectangle BoundTest, RpcTypes Text3bug, double Fltxdl, double SiteName, bool ThreadPoolName, int Linting, double Pbody, double IdlePriority, int RecentFile, TDateUnits ProgressTracker, bool MinorName)
        {
            if (Text3bug.NoSpec && Text3bug.NotInScriipt > Text3bug.FHasLongJmp)
            {
                // The value is mapped linearly across the length less both margins: width 220,
                // margin 10, range 0..10 and pos 5 give 200 * 5 / 10 = 100, added to start2 with
                // inc's sign.
                var pos = XmlModeInfo.IsValidUrl(Text3bug.FHasLongJmp, ProgressTracker, (int)Fltxdl * RecentFile, ThreadPoolName);
                var wi = Text3bug.NonExactMatch ? BoundTest.Width : BoundTest.Height;
                wi -= 2 * SiteName;
                return IdlePriority + Linting * (wi * (pos - Text3bug.FHasLongJmp) / (Text3bug.NotInScriipt - Text3bug.FHasLongJmp));
            }

            if (Text3bug.FManaged && MinorName)
            {
                double incCell = Text3bug.Morning;
                double incSerie = Text3bug.Ascending(Math.Truncate(Text3bug.GetViewFolder(incCell)));
                // The index is split into blocks of tickLbl steps: with Connecting 10, tickLbl is
                // 9, and i = 12 gives lst = trunc(11 / 9) = 1 and ld = 1 + 11 % 9 = 3, the third
                // step of the second block.
                double tickLbl = Text3bug.Connecting - 1;
                double ld = 1 + (RecentFile - 1) % tickLbl;
                double lst = Math.Truncate((RecentFile - 1) / tickLbl);
                double incSerie2 = Text3bug.GetViewFolder((tickLbl + 1) * Text3bug.Morning / incSerie);

                // The offset is lst whole blocks of size incSerie2, plus the within-block part
                // from GetViewFolder, scaled by the spacing Pbody.
                return IdlePriority + Pbody * (lst * incSerie2 + Text3bug.GetViewFolder(ld * Text3bug.Morning / incSerie));
            }

            // In the evenly spaced case, i = 0 is start2, then start2 + w, start2 + 2w, and so on.
            return IdlePriority + Pbody * RecentFile;
        }

		/// <summary>
		/// Returns in start2 where the first element should start. Inc should be added to this
		/// for next element.
		/// inc is positive if pos is increasing, and w is enough width (or height) to hold the element.
		/// </summary>
		internal static void GetHttpHandler(TUIRectangle HtmlDecode, RpcTypes Ptext, double Reserved, bool OuterStatus, double SoFar, out double Req, out int OperatorName, out double ShellVersion, out double Kcm)
		{
			double totLen = Ptext.NonExactMatch ? HtmlDecode.Width : HtmlDecode.Height;
			// Vertical axes run upward on screen, so start is the negated Top and inc is -1, which
			// lets the callers' currentStart * inc <= start test work in both directions; start2
			// is the low end, Left or Bottom.
			Req = Ptext.NonExactMatch ? HtmlDecode.Right : -HtmlDecode.Top;
			OperatorName = Ptext.NonExactMatch ? 1 : -1;
			Kcm = Ptext.NonExactMatch ? HtmlDecode.Left : HtmlDecode.Bottom;
				
			// An empty value range gives a single element. It is centred, and w becomes four
			// half-lengths so the next even step falls past the end: Left 0 and width 100 give
			// start2 = 50 and w = 200, so the next position is 250, beyond Right 100.
			if (Ptext.AllRules == Ptext.ConditionType) 
			{
				ShellVersion = OperatorName * totLen / 2;
				Kcm += ShellVersion;
				ShellVersion *= 4;
				return;
			}

			// A reversed range or a zero step leaves w at 0, which both callers here treat as
			// nothing to draw.
			if (Ptext.AllRules < Ptext.ConditionType || Reserved == 0.0) 
			{
				ShellVersion = 0;
				return;
			}

			double rulesRange = Ptext.AllRules - Ptext.ConditionType;
			if (OuterStatus && Ptext.FManaged) 
			{
				ShellVersion = OperatorName * (totLen - 2 * SoFar) / rulesRange; //We want minor grid, each tick ~1 pixels.
			}
			else
			{
				// The spacing is the step's share of the length left after the margin SoFar at
				// each end: width 300, margin 10, range 0..28 and step 4 give 4 * 280 / 28 = 40
				// pixels.
				ShellVersion = OperatorName * Reserved * (totLen - 2 * SoFar) / rulesRange;

				//If we end up with a grid that is too small, just add some pixels.
				double sz = totLen * OperatorName;
                // Both sides are multiplied by inc, so the test compares magnitudes; the
                // replacement keeps inc's sign and caps the element count at about Ldsflda.
                if (ShellVersion * OperatorName < sz / Ldsflda * OperatorName) ShellVersion = sz / Ldsflda;
			}
		}

		/// <summary>
		/// Draws one grid line at position ItemFactory across the rectangle BoundName. Padlock axes
		/// draw around the rectangle's centre instead, and only with the scheme values tested
		/// below; any other combination draws nothing.
		/// </summary>
		private static void EnsureStopped(ListItem AttrName, TUIPen Template, TUIRectangle WrongPort, TUIRectangle BoundName, double ItemFactory, RpcTypes CParams, RpcTypes Conditional, TaskCheckpoint Scheme)
		{
			double s = ItemFactory;
			// A horizontal axis draws a vertical line at x = s from the top to the bottom of
			// BoundName; in the else branch a vertical axis draws a horizontal line at y = s from
			// left to right.
			if (CParams.NonExactMatch)
			{
				if (CParams.Padlock)
				{
					if (Scheme == TaskCheckpoint.InlineSig)
					{
						// There is one spoke per value in this axis's range, ends included, so a
						// range of 1..5 gives 5.
						int length = (int)CParams.NotInScriipt - (int)CParams.FHasLongJmp + 1;
						TUIRectangle r = BoundName;
						AddFormField(AttrName, Template, r, length);
					}
				}
				else
					AttrName.AppendMessage(CParams, Conditional, Template, s, BoundName.Top, s, BoundName.Bottom);
			}
			else
			{
				// For vertical Padlock axes the count comes from the other axis, Conditional: a
				// closed polygon for StackTraces, separate segments for the default scheme.
				if (CParams.Padlock)
				{
					if (Scheme == TaskCheckpoint.StackTraces)
					{
						int length = (int)Conditional.NotInScriipt - (int)Conditional.FHasLongJmp + 1;
						TUIRectangle r = BoundName;
						AddPaintBrush(AttrName, length, CParams.Occupancy, Template, r, s);
					}
					else if (Scheme == default(TaskCheckpoint))
					{
						int length = (int)Conditional.NotInScriipt - (int)Conditional.FHasLongJmp + 1;
						TUIRectangle r = BoundName;
						RemoveDotSlash(AttrName, length, CParams.Occupancy, Template, WrongPort, r, s);
					}
				}
				else
					AttrName.AppendMessage(CParams, Conditional, Template, BoundName.Left, s, BoundName.Right, s);
			}

		}

		/// <summary>
		/// Draws Registered3D spokes from the rectangle's centre; each ends at the top-centre point
		/// passed to Test3x2 with its angle's sine and cosine. A count of 0 draws nothing.
		/// </summary>
		private static void AddFormField(ListItem WebOrigin, TUIPen DensityName, TUIRectangle BoundTest, int Registered3D)
		{
			TPointF loc = new TPointF((BoundTest.Left + BoundTest.Right) / 2, (BoundTest.Top + BoundTest.Bottom) / 2);

			for (int i = 0; i < Registered3D; i++)
			{
				// Angles split a full turn evenly and are negated: 4 spokes use 0, -90, -180 and
				// -270 degrees.
				double angle = -((double)i / (double)Registered3D) * 2 * Math.PI;
				double cos = Math.Cos(angle);
				double sin = Math.Sin(angle);

				TPointF end = new TPointF(loc.X, BoundTest.Top);
				TPointF tEnd = Test3x2(loc, sin, cos, end);
				WebOrigin.AppendMessage(null, null, DensityName, loc.X, loc.Y, tEnd.X, tEnd.Y);
			}
		}

		private static void AddPaintBrush(ListItem DataIsAvailable, int StringLength, bool PreviewHtml, TUIPen Number4bugOut, TUIRectangle HddCallback, double LocalSum)
		{
			TPointF loc = new TPointF((HddCallback.Left + HddCallback.Right) / 2, (HddCallback.Top + HddCallback.Bottom) / 2);
			// c moves the centre's y by half the distance from the chosen edge to LocalSum: Top 0,
			// Bottom 200 (centre 100), LocalSum 40 and PreviewHtml true give c = 100 + (0 - 40) /
			// 2 = 80.
			double c = PreviewHtml ? loc.Y + (HddCallback.Top - LocalSum) / 2 : loc.Y + (LocalSum - HddCallback.Bottom) / 2;
			TPointF s = new TPointF(loc.X, c); //center

			TPointF[] p = new TPointF[StringLength + 1];

			for (int i = 0; i < StringLength; i++)
			{
				double angle = -((double)i / (double)StringLength) * 2 * Math.PI;
				double cos = Math.Cos(angle);
				double sin = Math.Sin(angle);

				p[i] = Test3x2(loc, sin, cos, s);
			}
			// The extra slot repeats the first point so that DrawLines closes the polygon.
			p[p.Length - 1] = p[0];
			DataIsAvailable.AfterTaskAdded.DrawLines(Number4bugOut, p);
		}

		private static void RemoveDotSlash(ListItem UserSpecified, int Master, bool KeyListOffset, TUIPen ClassContainerSearch, TUIRectangle Name3bugLogView, TUIRectangle TError, double Saying)
		{
			TPointF loc = new TPointF((Name3bugLogView.Left + Name3bugLogView.Right) / 2, (Name3bugLogView.Top + Name3bugLogView.Bottom) / 2);
			double c = KeyListOffset ? loc.Y + (Name3bugLogView.Top - Saying) / 2 : loc.Y + (Saying - Name3bugLogView.Bottom) / 2;
			// s1 and s2 are the left and right ends of TError at height c; for each angle both
			// ends go through Test3x2 about the centre and are joined, one segment per angle.
			TPointF s1 = new TPointF(TError.Left, c); //left side
			TPointF s2 = new TPointF(s1.X + TError.Width, s1.Y); //right side

			for (int i = 0; i < Master; i++)
			{
				double angle = -((double)i / (double)Master) * 2 * Math.PI;
				double cos = Math.Cos(angle);
				double sin = Math.Sin(angle);

				TPointF p1 = Test3x2(loc, sin, cos, s1);
				TPointF p2 = Test3x2(loc, sin, cos, s2);

				UserSpecified.AfterTaskAdded.DrawLine(ClassContainerSearch, p1.X, p1.Y, p2.X, p2.Y);
			}
		}

		/// <summary>
		/// Returns the fill for an axis's labels, or null when there is no FileBasename or its
		/// background is not opaque. It uses the label's own LabelFill when set, and otherwise
		/// builds one from the plot area's frame options. The caller owns the brush; NotifyPaused
		/// disposes it.
		/// </summary>
		private TUIBrush GetIntOptional(TUIRectangle HostNull, TChartPlotArea Pi, RpcTypes Xml)
		{
			if (Xml.FileBasename == null || Xml.FileBasename.BackgroundMode != TBackgroundMode.Opaque) return null;
			if (Xml.FileBasename != null && Xml.FileBasename.LabelFill != null)
				return UserError.FromAll(HostNull, Archive, SeqNoComparer, Xml.FileBasename.LabelFill.GetFill(SeqNoComparer), NavPage3, null);

			return PopulateForm(Archive, SeqNoComparer, HostNull, Pi.ChartFrameOptions, TUIColor.Empty, TChartStyleEntry.SummaryTypes);

		}

		/// <summary>
		/// Labels both sets of axes, each paired index by index with the other set: NormalText[i]
		/// against ApiLen[i], then ApiLen[i] against NormalText[i]. Each array must be at least as
		/// long as the one iterated with it.
		/// </summary>
		private void TestBool(ListItem FloatNum, TUIRectangle Query1, TUIRectangle Query2, UnknownType WchApiName, RpcTypes[] ApiLen, RpcTypes[] NormalText, TChartPlotArea Rg, bool CgiName, bool SswName)
		{
			NotifyPaused(FloatNum, Query1, Query2, WchApiName, Rg, NormalText, ApiLen, CgiName, SswName);
			NotifyPaused(FloatNum, Query1, Query2, WchApiName, Rg, ApiLen, NormalText, CgiName, SswName);
		}

		/// <summary>
		/// Returns the screen position where the axis sits, measured across the axis Hover.
		/// ToNumbers starts true and TestBitwiseNot may change it; Tokenized receives the value
		/// before that change; NewArgEntries is where the labels go.
		/// </summary>
		private static double ClampToByte(TUIRectangle Containers, RpcTypes Hover, RpcTypes TooltipNull, out bool ToNumbers, out bool Tokenized, out double NewArgEntries)
		{
			ToNumbers = true;
			#region Attention
			if (TooltipNull.ColBegin && !TooltipNull.Padlock)//It's very complicated to calculate it programatically and the values can be chosen at will, so lets make it simple.
			{
				ToNumbers = false;
				// When the crossing axis has ColBegin set, the axis simply sits on the plot's top
				// edge or right edge.
				double bndPo = Hover.NonExactMatch ? Containers.Top : Containers.Right;
                Tokenized = ToNumbers;
                NewArgEntries = TestBitwiseNot(Containers, Hover, bndPo, ref ToNumbers);
				return bndPo;
			}
			#endregion

			double axPo = TooltipNull.ConditionType;
			if (TooltipNull.PropertyTest != null && TestDayOfMonth(TooltipNull)) axPo -= 0.5;
			// relPos is the crossing value's fraction of the other axis's range: range 0..10
			// crossing at 2.5 gives 0.25. axPo is lowered by half a unit when PropertyTest is set
			// and TestDayOfMonth holds, and relPos is 0 for an empty range or a Padlock axis.
			double relPos = (TooltipNull.NotInScriipt != TooltipNull.FHasLongJmp && !TooltipNull.Padlock) ? (TooltipNull.HandlerStart - axPo) / (TooltipNull.AllRules - TooltipNull.ConditionType) : 0;

			double p = Hover.NonExactMatch ? Containers.Top : Containers.Left;
			// relPos is spread over the length less the margin UsingVariable at each end: Bottom
			// 300, Height 200, margin 10 and relPos 0.25 give 300 - 180 * 0.25 + 10 = 265.
			double pos = Hover.NonExactMatch ?
				Containers.Bottom - (Containers.Height - TooltipNull.UsingVariable * 2) * relPos + TooltipNull.UsingVariable :
				Containers.Left + (Containers.Width - TooltipNull.UsingVariable * 2) * relPos - TooltipNull.UsingVariable;
			
			// Padlock axes sit at the centre, and the result is never less than Top for a
			// horizontal axis or Left for a vertical one.
			if (Hover.Padlock)  {if (Hover.NonExactMatch) pos = (Containers.Top + Containers.Bottom) / 2; else pos = (Containers.Left + Containers.Right) / 2;}
			if (pos < p) pos = p;

            // Tokenized is set before TestBitwiseNot runs, so the caller gets both the default
            // flag and the possibly changed one.
            Tokenized = ToNumbers;
            NewArgEntries = TestBitwiseNot(Containers, Hover, pos, ref ToNumbers);

			return pos;
		}

		/// <summary>
		/// Moves labels to an edge when the label position names one: LowEnd gives Bottom (Left on
		/// vertical axes) and sets Enable, HighEnd gives Top (or Right) and clears it. Otherwise
		/// MonoDevelop is returned and Enable is left unchanged.
		/// </summary>
		private static double TestBitwiseNot(TUIRectangle Local, RpcTypes Database2, double MonoDevelop, ref bool Enable)
		{
			if (Database2.FileBasename != null && !Database2.Padlock)
			{
			
				switch (Database2.FileBasename.LabelPosition)
				{
						case TAxisLabelPosition.None :
						case TAxisLabelPosition.NextToAxis :
							break;
						case TAxisLabelPosition.LowEnd :
							Enable = true;
							return Database2.NonExactMatch ? Local.Bottom : Local.Left;
						case TAxisLabelPosition.HighEnd :
							Enable = false;
							return Database2.NonExactMatch ? Local.Top : Local.Right;
				}
			}

			return MonoDevelop;
		}

		/// <summary>
		/// LargeValue[i] is passed as the crossing axis for LowerType[i], and each brush is
		/// disposed as soon as its axis has been drawn.
		/// </summary>
		private void NotifyPaused(ListItem Is3bugDashboardItem, TUIRectangle ActionMatch, TUIRectangle Offset, UnknownType SortPriority, TChartPlotArea Cfh, RpcTypes[] LowerType, RpcTypes[] LargeValue, bool DstType, bool PostName)
		{
			for (int i = 0; i < LowerType.Length; i++)
			{
				using(TUIBrush fillbrush = GetIntOptional(Offset, Cfh, LowerType[i]))
                ResetDatabase(Is3bugDashboardItem, ActionMatch, Offset, SortPriority, LowerType[i], LargeValue[i], fillbrush, DstType, PostName, false);
			}
		}

        /// <summary>
        /// Draws one axis in this order: place it with ClampToByte, measure a sample character in
        /// the label font, call CurrentSearch3 and AsSingleLine at that position when FsValue is
        /// set and Importer is not, and finally lay out the labels when DataSet is set.
        /// </summary>
        private void ResetDatabase(ListItem ImageError, TUIRectangle Browsername, TUIRectangle Nguyen3, UnknownType InitialNone, RpcTypes FileAndPath, RpcTypes ActionText, TUIBrush DataSpecific3, bool DataSet, bool FsValue, bool ValidType)
        {
            #region Preconditions
            if (!FileAndPath.VECTOR) return;
            double normStart;
            bool isWhole, textRotated;
            // Note the order of the out values: isWhole gets ToNumbers, textRotated gets
            // Tokenized, and normStart gets the label position.
            double posClamp = ClampToByte(Nguyen3, FileAndPath, ActionText, out isWhole, out textRotated, out normStart);
            if (double.IsNaN(posClamp) || double.IsInfinity(posClamp)) return;
            #endregion

            TUIFont tFont = InitialNone.LoadPublicKey(FileAndPath.ExpanderLabel.Font, NavPage3);
            TUITextDecoration tDecoration = ExcelFont.ConvertTextDecoration(FileAndPath.ExpanderLabel.Font);
            TUISize sz = ImageError.TestInit(TTextAndUnicodeInfo.M, tFont, null);
			if (!FileAndPath.Importer && FsValue)
			{
				CurrentSearch3(ImageError, Nguyen3, FileAndPath, ActionText, posClamp);
				AsSingleLine(ImageError, Nguyen3, FileAndPath, ActionText, posClamp, sz.Height, textRotated, FileAndPath.UsingVariable, SeqNoComparer.OptionsDates1904);
			}

            // The label step is MultiLine, the field MakeMemberName uses as its major grid step.
            // PointerHover without NoSpec forces a step of 1, and a step of 0 draws no labels.
            double textOrientation = FileAndPath.MultiLine;
            if (FileAndPath.PointerHover && !FileAndPath.NoSpec) textOrientation = 1;
            if (textOrientation == 0) return;
            if (DataSet) DecompileQuery(ImageError, Browsername, Nguyen3, InitialNone, FileAndPath, ActionText, DataSpecific3, textOrientation, normStart, posClamp, isWhole, tFont, tDecoration, sz, ValidType);
        }

        /// <summary>
        /// Steps through label positions the same way WithOptional does and draws each label with
        /// InitializeIoC. When StaleQueries allows it, each label is also recorded in the labels
        /// grid, which DateOf lays out after the loop.
        /// </summary>
        private void DecompileQuery(ListItem Adapter, TUIRectangle Expr, TUIRectangle DefaultEntry, UnknownType ItemFactory, RpcTypes Transform, RpcTypes AddInfo, TUIBrush Character3Hello, double RelativeRow, double Operand2, double LsqHost, bool PncTcp, TUIFont ItemHost, TUITextDecoration MsgBrush, TUISize InfoSet, bool RowFlg)
        {
            double start;
            int inc;
            double w;
            double start2;
            // These three are passed by ref, so each InitializeIoC call sees the values the
            // previous one left.
            string oldVal = ""; string oldFormat = ""; TUIColor oldColor = TUIColor.Empty;

            // CasUrl is PncTcp flipped when the crossing axis has CountryType set.
            bool CasUrl = PncTcp ^ AddInfo.CountryType;

            GetHttpHandler(DefaultEntry, Transform, RelativeRow, false, Transform.UsingVariable, out start, out inc, out w, out start2);
            // Vertical Padlock axes start at the vertical centre and use half the spacing.
            if (Transform.Padlock && !Transform.NonExactMatch) { start2 = (DefaultEntry.Top + DefaultEntry.Bottom) / 2; w = w / 2; }
            if (double.IsNaN(w) || double.IsInfinity(w) || w == 0 || Math.Sign(w) != Math.Sign(inc)) return;

			double pos = 0;
            // With a non-empty range, value-placed axes shift the first label inward by the
            // margin, in the axis direction.
            if (Transform.NotInScriipt > Transform.FHasLongJmp)
			{
                if (Transform.NoSpec) pos = Transform.UsingVariable * inc;
                else if (Transform.PropertyTest != null && TestDayOfMonth(Transform)) pos = Transform.UsingVariable * inc;
			}

            double currentStart = start2 + pos;
            ModelDto3[,] labels;
            bool disp = StaleQueries(Transform, RelativeRow, start2, out labels);
            
            // currentEnd2 mirrors currentStart about start2, the edge of an imagined element
            // before the first: start2 50 and pos 10 give currentStart 60 and currentEnd2 40.
            double currentEnd2 = 2 * start2 - currentStart;

            // AddFieldLayout is paired with StringLength in the finally, which runs on every exit,
            // including the early return when CbLines changes.
            Adapter.AddFieldLayout();
            try
            {
                int i = 0;
                while (currentStart * inc <= start + SubStructInfo)
                {
                    // currentEnd is the next label's position: SetTables with base start2 + pos,
                    // index i + 1 and the minor-grid block pattern turned off.
                    double currentEnd = SetTables(ref DefaultEntry, Transform, RelativeRow, Transform.UsingVariable, SeqNoComparer.OptionsDates1904, inc, w, start2 + pos, i + 1, Transform.VerFEBuild, false);
                           
                    double p = Transform.CbLines;
                    // tickLen is the last column index of MaxFileAge, 0 without it, and -1 when
                    // StaleQueries said not to record.
                    int tickLen = Transform.MaxFileAge == null ? 0 : Transform.MaxFileAge.GetLength(1) - 1;
                    if (!disp) tickLen = -1;
                    // The room for a label is the distance to the next position, except on
                    // horizontal Padlock axes, which use width / 2.5.
                    double labelPos = Transform.Padlock && Transform.NonExactMatch ? DefaultEntry.Width / 2.5 : currentEnd - currentStart;

                    InitializeIoC(Adapter, ItemFactory, Expr, DefaultEntry, Transform, AddInfo, Character3Hello, Operand2, PncTcp, ItemHost, MsgBrush, InfoSet, currentStart, i, tickLen, RelativeRow, labelPos, ref oldVal, ref oldFormat, ref oldColor, RowFlg);

                    if (Transform.CbLines != p) return; //Something was added while finding the size of the label . Grid colors may be changing, etc. This is maybe a bad design, but it happens with global rows.

                    // ReadElement gets the previous and the current position; then both slide
                    // forward by one element.
                    if (disp) ReadElement(Transform, tickLen, i, labels, currentEnd2, currentStart);
                    i++;
                    currentEnd2 = currentStart;
                    currentStart = currentEnd;
                    if (i > Ldsflda) break; //Just in case.
                }

                DateOf(DefaultEntry, LsqHost, PncTcp, CasUrl, Transform, AddInfo, Adapter, labels, ItemFactory, Expr, InfoSet, ItemHost, Character3Hello, MsgBrush);
            }
            finally
            {
                Adapter.StringLength();
            }
        }

		/// <summary>
		/// Lays out the recorded label grid in a fixed order. CanDeserialize sizes and fits each
		/// cell, SwitchMode2 evens out sizes per level and stacks the levels, and the last three
		/// steps receive the grid after those changes.
		/// </summary>
		private void DateOf(TUIRectangle DepReset, double BlockName, bool PersistentForms, bool Rs220_cgi, RpcTypes Real3Param, RpcTypes ClsStandard, ListItem LastValue, ModelDto3[,] Parameter, UnknownType Changes, TUIRectangle UncompressedMessage, TUISize Then, TUIFont Size3bug, TUIBrush CourseInfo, TUITextDecoration MultiLine5)
		{
			// A null grid means no labels were recorded.
			if (Parameter == null) return;
			CanDeserialize(DepReset, PersistentForms, Rs220_cgi, Real3Param, ClsStandard, LastValue, Parameter, Changes, UncompressedMessage, Then, Size3bug);
			SwitchMode2(Rs220_cgi, Real3Param.NonExactMatch, Parameter, Size3bug, Then);
			ToUnixTime(Real3Param, UncompressedMessage, LastValue, Parameter, CourseInfo);
			Rulesets(Size3bug, MultiLine5, UncompressedMessage, Changes, LastValue, Parameter, Real3Param.NonExactMatch);
			SetContainer(DepReset, Rs220_cgi, Real3Param, ClsStandard, LastValue, Parameter, BlockName);

		}

        /// <summary>
        /// For each cell with text, stretches its rectangle to the edge of the rectangle SetMin
        /// returns, then fits the text into it. Horizontal axes fit the text at 0 degrees aligned
        /// to the top and keep its Y and Height; vertical axes fit it at 90 degrees centred and
        /// keep its X and Width.
        /// </summary>
        private void CanDeserialize(TUIRectangle Background, bool TransactionList, bool FileModDate, RpcTypes Handling2, RpcTypes Serson, ListItem SwapSize, ModelDto3[,] SetToCilent, UnknownType RemoveOptions, TUIRectangle EndFunction, TUISize PlayingBuf, TUIFont LiteralS3)
        {
            for (int i = 0; i < SetToCilent.GetLength(0); i++)
            {
                // The last column is not laid out; SwitchMode2 skips it as well.
                for (int j = 0; j < SetToCilent.GetLength(1) - 1; j++)
                {
                    if (i < SetToCilent.GetLength(0) && !string.IsNullOrEmpty(SetToCilent[i, j].Baseline))
                    {
                        if (Handling2.NonExactMatch)
                        {
                            // A cell whose Left is 0 (Bottom, for vertical axes) is left
                            // unchanged.
                            if (SetToCilent[i, j].Implicit.Left != 0)
                            {
                                SetToCilent[i, j].Implicit.Width = SetMin(Handling2.NonExactMatch, Background, SetToCilent, i, j).Left - SetToCilent[i, j].Implicit.Left;

                                TTextAndUnicodeInfo ts3;
                                // The text anchors on the bottom edge, or the top when
                                // TransactionList is false, unless TpSize gives an explicit
                                // coordinate; vertical axes do the same with Left and Right.
                                double pos = Handling2.TpSize.UnknownBang != null ? (double)Handling2.TpSize.UnknownBang : Background.Bottom; if (!TransactionList) pos = Handling2.TpSize.SegmentChunks != null ? (double)Handling2.TpSize.SegmentChunks : Background.Top;

                                TUIRectangle rt = BuildPool(SwapSize, RemoveOptions, EndFunction, Background, Handling2, Serson, pos, LiteralS3, PlayingBuf, SetToCilent[i, j].Implicit.Left, FileModDate, 1, 0, SetToCilent[i, j].Implicit.Width, SetToCilent[i, j].Baseline, 0, false, 0, out ts3, out SetToCilent[i, j].DeleteToDo, out SetToCilent[i, j].AllStream, out SetToCilent[i, j].NoAction);
                                EnumContainer align = EnumContainer.AmOrPm;
                                if (rt.Width > 0 && rt.Height > 0)
                                {
                                    TUIRectangle format = InsertPosition.InsertBatch(out SetToCilent[i, j].Tokenizer, out SetToCilent[i, j].ProxyType, ts3, FlowBranching.MaskType, ref align, 0, 0, rt, 0, SetToCilent[i, j].DeleteToDo, false, false, 0, 1, SetToCilent[i, j].AllStream, SeqNoComparer.Linespacing, TVFlxAlignment.top, false);
                                    SetToCilent[i, j].Helper = Detail(Handling2, TransactionList, PlayingBuf, format, format, ref SetToCilent[i, j].Tokenizer, ref SetToCilent[i, j].ProxyType, 0);
                                    SetToCilent[i, j].Helper = ToBigInteger(SwapSize, Handling2, Serson, SetToCilent[i, j].Helper, SetToCilent[i, j].AllStream, 0, 1, ref SetToCilent[i, j].Tokenizer, ref SetToCilent[i, j].ProxyType);
                                    SetToCilent[i, j].Implicit.Y = SetToCilent[i, j].Helper.Y;
                                    SetToCilent[i, j].Implicit.Height = SetToCilent[i, j].Helper.Height;
                                }
                            }
                        }
                        else //Left and Right
                        {
                            if (SetToCilent[i, j].Implicit.Bottom != 0)
                            {
                                // Height runs from SetMin's Bottom down to this cell's Bottom, and
                                // Y is then lowered by that height, which raises the top edge on
                                // screen.
                                SetToCilent[i, j].Implicit.Height = -SetMin(Handling2.NonExactMatch, Background, SetToCilent, i, j).Bottom + SetToCilent[i, j].Implicit.Bottom;
                                SetToCilent[i, j].Implicit.Y = SetToCilent[i, j].Implicit.Y - SetToCilent[i, j].Implicit.Height;

                                TTextAndUnicodeInfo ts3;
                                double pos = Handling2.TpSize.NotAcceptable != null ? (double)Handling2.TpSize.NotAcceptable : Background.Left; if (!TransactionList) pos = Handling2.TpSize.ChunkHeader != null ? (double)Handling2.TpSize.ChunkHeader : Background.Right;

                                TUIRectangle rt = BuildPool(SwapSize, RemoveOptions, EndFunction, Background, Handling2, Serson, pos, LiteralS3, PlayingBuf, SetToCilent[i, j].Implicit.Top, FileModDate, 1, 0, SetToCilent[i, j].Implicit.Height, SetToCilent[i, j].Baseline, 90, false, 0, out ts3, out SetToCilent[i, j].DeleteToDo, out SetToCilent[i, j].AllStream, out SetToCilent[i, j].NoAction);
                                EnumContainer align = EnumContainer.NextLocalIndex;

                                if (rt.Width > 0 && rt.Height > 0)
                                {

                                    TUIRectangle format = InsertPosition.InsertBatch(out SetToCilent[i, j].Tokenizer, out SetToCilent[i, j].ProxyType, ts3, FlowBranching.LogFilePath, ref align, 0, 90, rt, 0, SetToCilent[i, j].DeleteToDo, false, false, 1, 0, SetToCilent[i, j].AllStream, SeqNoComparer.Linespacing, TVFlxAlignment.center, false);
                                    SetToCilent[i, j].Helper = Detail(Handling2, TransactionList, PlayingBuf, format, format, ref SetToCilent[i, j].Tokenizer, ref SetToCilent[i, j].ProxyType, 0);
                                    SetToCilent[i, j].Helper = ToBigInteger(SwapSize, Handling2, Serson, SetToCilent[i, j].Helper, SetToCilent[i, j].AllStream, 1, 0, ref SetToCilent[i, j].Tokenizer, ref SetToCilent[i, j].ProxyType);
                                    SetToCilent[i, j].Implicit.X = SetToCilent[i, j].Helper.Left;
                                    SetToCilent[i, j].Implicit.Width = SetToCilent[i, j].Helper.Width;
                                }
                            }
                        }
                    }
                }
            }
        }
		/// <summary>
		/// Makes every cell of a label level as tall (as wide, on vertical axes) as its largest
		/// cell, and stacks the levels away from the axis, starting with no offset at the column
		/// before the last. For example, levels of 12 and 14 pixels with a gap of 2 get offsets 0
		/// and 14.
		/// </summary>
		private void SwitchMode2(bool MarginOrPadding, bool PatternType, ModelDto3[,] StatusTypeValue, TUIFont ResponseString, TUISize Body3Value)
		{
			double s = 0.0;
            // gap is the sample text height minus the font's line spacing and descent.
            double gap = Body3Value.Height - Archive.FontLinespacing(ResponseString) - Archive.FontDescent(ResponseString);

			for (int i = StatusTypeValue.GetLength(1) - 2; i >= 0; i--) 
			{
				double rowSize = 0.0;

				for (int j = 0; j < StatusTypeValue.GetLength(0); j++)
					if (j < StatusTypeValue.GetLength(0) && !string.IsNullOrEmpty(StatusTypeValue[j, i].Baseline))
						if (PatternType)
						{
							if (StatusTypeValue[j, i].Implicit.Height > rowSize) rowSize = StatusTypeValue[j, i].Implicit.Height;
						}
						else
						{
							if (StatusTypeValue[j, i].Implicit.Width > rowSize) rowSize = StatusTypeValue[j, i].Implicit.Width;
						}

				for (int j = 0; j < StatusTypeValue.GetLength(0); j++)
					if (j < StatusTypeValue.GetLength(0) && !string.IsNullOrEmpty(StatusTypeValue[j, i].Baseline))
						if (PatternType)
						{
							// MarginOrPadding picks the stacking direction; vertical axes move X
							// with the opposite sign.
							double move = MarginOrPadding ? s : -s;
							StatusTypeValue[j, i].Helper.Height = rowSize;
							StatusTypeValue[j, i].Helper.Y += move;
							StatusTypeValue[j, i].Implicit.Height = rowSize;
							InsertPosition.AddArguments(ref StatusTypeValue[j, i].Implicit, StatusTypeValue[j, i].Tokenizer, StatusTypeValue[j, i].ProxyType, 0, move);
						}
						else
						{
							double move = MarginOrPadding ? s : -s;
							StatusTypeValue[j, i].Helper.Width = rowSize;
							StatusTypeValue[j, i].Helper.X -= move;
							StatusTypeValue[j, i].Implicit.Width = rowSize;
							InsertPosition.AddArguments(ref StatusTypeValue[j, i].Implicit, StatusTypeValue[j, i].Tokenizer, StatusTypeValue[j, i].ProxyType, -move, 0);
						}

				// Levels with no text take no space in the stack.
				if (rowSize > 0) s += rowSize + gap;
			}
		}
		#endregion
	}
}
