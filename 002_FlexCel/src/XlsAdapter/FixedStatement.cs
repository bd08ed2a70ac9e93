/*
 * Decodes a chart text record's raw bytes into text options and data labels. GetToken does the
 * shared decoding of alignment, background, color, position, manual layout and rotation.
 * CtorNullString adds a font from a child record. HasWildcards builds a whole data label: it adds
 * the label flags and then lets child records override the font, frame, link, label flags, auto
 * text, number format and rich-text runs. TestGetOptions returns the series index of a linked
 * CSharpLanguage child, or -1 when there is none.
 */
using FlexCel.Core;
using System.Drawing;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Same as the chartText class, but without the rich text part.
	/// </summary>
	internal class FixedStatement:ButtonMixin
	{
        internal FixedStatement(int serializationStringFormat, byte[] errorIndex, DebuggerObject propertyName)
            : base(serializationStringFormat, errorIndex, propertyName)
        {
        }

		/// <summary>
		/// ProvenancePath is set on every path, while IsDirty and IsFreeOfCharge change only when a
		/// layout child accepts the position.
		/// </summary>
		internal TChartTextOptions GetToken(out bool IsDirty, out TXlsChartLabelPosition ProvenancePath, out TChartRelativeRectangle? IsFreeOfCharge)
		{
			IsDirty = false;
			IsFreeOfCharge = null;
			TChartTextOptions topt = new TChartTextOptions();

			// Byte 0 is the horizontal alignment: 2 is center, 3 is right, 4 is justify, and
			// anything else is left.
			switch(DirtyBaseText[0])
			{
				case 2: topt.HAlign = THFlxAlignment.center;
					break;
				case 3: topt.HAlign = THFlxAlignment.right;
					break;
				case 4: topt.HAlign = THFlxAlignment.justify;
					break;
				default: topt.HAlign = THFlxAlignment.left;
					break;
			}

			// Byte 1 maps the same way to vertical alignment, and any other value means top.
			switch(DirtyBaseText[1])
			{
				case 2: topt.VAlign = TVFlxAlignment.center;
					break;
				case 3: topt.VAlign = TVFlxAlignment.bottom;
					break;
				case 4: topt.VAlign = TVFlxAlignment.justify;
					break;
				default: topt.VAlign = TVFlxAlignment.top;
					break;
			}

			topt.BackgroundMode = (TBackgroundMode)DirtyBaseText[2];

			// The color is the value at offset 4 passed to Input1CheckerA.BlockCopyChars; the
			// checked cast throws OverflowException when the value is beyond int range.
			topt.TextColor = new ChartFillOptions(Input1CheckerA.BlockCopyChars(checked((int)RemoveFolding(4))), 1);

			// An MvxApplicable child supplies the position when there is one; otherwise the point
			// comes from offsets 8 and 12, each clamped by ToPath.
			MvxApplicable position = RawChildValues<MvxApplicable>();

			if (position != null)
			{
				ProvenancePath = position.CtorNullUri();
			}
			else //docx files
			{
				ProvenancePath = new TXlsChartLabelPosition(
					true,
					new TPoint(
						ToPath(unchecked((int)RemoveFolding(8))),
						ToPath(unchecked((int)RemoveFolding(12)))));
			}

			_Default layout = RawChildValues<_Default>();
			// Expired is the low four bits of offset 28; the value 10 marks manual placement and
			// reaches ParseRuleSet as 1.
			bool manual = Expired == 10;
			if (layout != null)
			{
				// If ParseRuleSet accepts the point, CutToSecond marks the label dirty; otherwise
				// TestPrecision supplies the relative rectangle.
				if (layout.ParseRuleSet(ProvenancePath.Point.X,ProvenancePath.Point.Y, manual ? 1 : 0))
				{
					if (layout.CutToSecond()) IsDirty = true;
					else
					{
						IsFreeOfCharge = layout.TestPrecision();
					}
				}
			}

			// Byte 30 is used as the rotation, so it ranges from 0 to 255.
			topt.Rotation = (int)DirtyBaseText[30];

			return topt;
		}

		/// <summary>
		/// Clamps to the range 0..4000, so -5 gives 0 and 5000 gives 4000.
		/// </summary>
		private static int ToPath(int value){if (value < 0) return 0; if (value > 4000) return 4000; return value;}

		/// <summary>
		/// Converts to a ChartText class.
		/// </summary>
		internal TChartTextOptions CtorNullString(ExcelFile worksheet, double uniqueIDGenerator)
		{
			bool IsDirty;
			TXlsChartLabelPosition ProvenancePath;
			TChartRelativeRectangle? IsFreeOfCharge;
			TChartTextOptions topt = GetToken(out IsDirty, out ProvenancePath, out IsFreeOfCharge);
			if (Shield == null) return topt;
			for (int i = 0; i < Shield.RestCMD; i++)
			{
				ButtonMixin obj = Shield[i] as ButtonMixin;
				if (obj != null)
				{
					// Only children with record id 0x1026 are read, as EnumerateInput, to set the
					// font; when several match, the last one wins.
					if (obj.NNumberOfLinks == 0x1026)
					{
						EnumerateInput frt = obj as EnumerateInput;
						topt.Font = frt.WriteBlob(worksheet, uniqueIDGenerator);
					}
				}
			}

			return topt;
		}

        /// <summary>
        /// Decodes the flag word at offset 24 into label options, and takes the position from the
        /// low four bits of offset 28.
        /// </summary>
        private void BuildDatabase(TDataLabel labelRec)
        {
            labelRec.LabelOptions = new TDataLabelOptions();
            TDataLabelOptions lo = labelRec.LabelOptions;
            int o = GetThisValue(24);
            lo.AutoColor = (o & 0x0001) != 0;
            lo.ShowLegendKey = (o & 0x0002) != 0;
            // Bit 0x0010 selects series-based values; without it the label is manual, and that
            // later decides whether LabelValues and rich runs are used.
            if ((o & 0x0010) != 0) lo.DataType = TLabelDataValue.SeriesInfo; else lo.DataType = TLabelDataValue.Manual;
            lo.ShowValues = ((o & 0x0004) != 0);
            // Either bit 0x4000 or bit 0x0800 turns categories on.
            lo.ShowCategories = ((o & 0x00004000) != 0) || ((o & 0x00000800) != 0);
            lo.ShowPercents = ((o & 0x1000) != 0);
            lo.ShowBubbles = ((o & 0x2000) != 0);
            lo.Deleted = ((o & 0x0040) != 0);
            
            lo.Position = (TDataLabelPosition)(FakeEvents & 0x000F);
        }


        private int FakeEvents
        {
            get { return GetThisValue(28); }
        }

        private int Expired
        {
            get { return FakeEvents & 0x000F; }
        }

        internal TDataLabel HasWildcards(ExcelFile ExpireValue, XrdsPublisher MyUser, int IsDestructor, bool Values1, bool TagName,
            double FloatValue, BotServices Abbreviated, bool Durable)
        {
            TDataLabel labelRec = new TDataLabel();
            bool isDirty;
            TXlsChartLabelPosition pos;
            TChartRelativeRectangle? zeroBasedPosition;
            // The label starts from this record's own decoding, and the child records below then
            // override parts of it.
            labelRec.TextOptions = GetToken(out isDirty, out pos, out zeroBasedPosition);
            labelRec.PositionXls = pos;
            labelRec.PositionZeroBased = zeroBasedPosition;

            BuildDatabase(labelRec);

            if (isDirty) labelRec.LabelOptions.Position = TDataLabelPosition.Automatic;


            if (this.Shield == null) return labelRec;

            // Rich runs are only collected in the loop and are applied after it, so they reach
            // LabelValues whatever order the children come in.
            TRTFRun[] rtf = null;
            for (int i = 0; i < Shield.RestCMD; i++)
            {
                Input1CheckerA obj = Shield[i] as Input1CheckerA;
                if (obj != null)
                {
                    switch ((MvxApplication)obj.NNumberOfLinks)
                    {
                        case MvxApplication.AssetLinks:
                            EnumerateInput frt = obj as EnumerateInput;
                            labelRec.TextOptions.Font = frt.WriteBlob(ExpireValue, FloatValue);
                            break;
                        case MvxApplication.DataFormat:
                            NancyFxSection frame = obj as NancyFxSection;
                            labelRec.Frame = frame.BuildCard(ExpireValue, false);
                            break;
                        case MvxApplication.GitTokenRoot:
                            CSharpLanguage link = obj as CSharpLanguage;
                            labelRec.LinkedTo = (TLinkOption)link.DataUnitType;
                            labelRec.SeriesIndex = link.ArgumentTypes;
                            labelRec.DataPointIndex = link.IsForwarder;
                            break;
                        case MvxApplication.LChevron:
                            MongoQuery dataLabExt = obj as MongoQuery;
                            // The extended label record replaces the show flags and separator
                            // decoded from offset 24.
                            labelRec.LabelOptions.ShowValues = dataLabExt.HasOverloads;
                            labelRec.LabelOptions.ShowSeriesName = dataLabExt.DBProvider;
                            labelRec.LabelOptions.ShowCategories = dataLabExt.PathExample;
                            labelRec.LabelOptions.ShowPercents = dataLabExt.ParentTreeView;
                            labelRec.LabelOptions.ShowBubbles = dataLabExt.ByteValue;
                            labelRec.LabelOptions.Separator = dataLabExt.AllDayLower;
                            break;
                        case MvxApplication.ColumnPriority:
                            PatternHelper autoIndex = obj as PatternHelper;
                            // Auto text counts only for data labels; Values1 requests the label
                            // text, and TagName requests the label values, which are read only for
                            // manual labels.
                            if (autoIndex != null && autoIndex.TheTuple == TAiType.DataLabel)
                            {
                                if (Values1) labelRec.LabelDefinition = autoIndex.GetFullText(MyUser, Abbreviated);
                                if (TagName && labelRec.LabelOptions.DataType == TLabelDataValue.Manual)
                                {
                                    string[] MyString = null;
                                    labelRec.LabelValues = autoIndex.Reorder(autoIndex.KnownTypeTable, ExpireValue, IsDestructor, WorkItems,
                                        false, out MyString, Durable);
                                }
                            }

                            // When bit 0x01 of Darken is set, a number format is looked up by
                            // CreateChunk.
                            if ((autoIndex.Darken & 0x01) != 0) labelRec.NumberFormat = MyUser.EncodeMessage.TopExpression.BarDock(autoIndex.CreateChunk);
                            break;

                        case MvxApplication.AlwaysDeny: rtf = ((SubItemDto)obj).GetNextLarger();
                            break;
                    }
                }
            }

            // Only string values are wrapped with the rich runs, and other values stay unchanged.
            if (rtf != null && rtf.Length != 0 && labelRec.LabelValues != null && labelRec.LabelOptions.DataType == TLabelDataValue.Manual)
            {
                for (int i = 0; i < labelRec.LabelValues.Length; i++)
                {
                    string s = labelRec.LabelValues[i] as string;
                    if (s != null) labelRec.LabelValues[i] = new TRichString(s, rtf, ExpireValue);
                }
            }
            return labelRec;
        }

		internal int TestGetOptions()
		{
			CSharpLanguage link = RawChildValues<CSharpLanguage>();
			if (link == null) return -1;
			return link.ArgumentTypes;
		}
	}

}
