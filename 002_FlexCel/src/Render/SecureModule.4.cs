/*
 * Draws page headers, footers and cell background fills onto an IFlxGraphics surface, and
 * registers hyperlink and comment areas for a cell range. For headers and footers, TestEditHue
 * reads the page's strings and calls MediaBubbling2 once for the header and once for the footer.
 * MediaBubbling2 splits the text into left, center and right sections and runs CreateApp twice on
 * each: first to measure every line into three shared arrays, then to draw using those
 * measurements. CreateApp interprets the '&' codes, and '&G' calls ReadEventsTill to place an
 * image. For fills, LineString walks a range cell by cell, while GetDataForSlot and NameChange
 * merge neighbouring cells with matching fills into one rectangle that a SimpleRecord remembers,
 * so covered cells are skipped.
 */
using System;
using System.Globalization;
using System.IO;
using FlexCel.Core;



namespace FlexCel.Render
{
	///<summary>
	///This Class can be used to render parts of a workbook to a graphic device, based on an IFlxGraphics interface.
	///</summary>
	internal partial class SecureModule: SetHandler
	{
		/// <summary>
		/// Places the header or footer image for one section at the current pen position. Both
		/// passes update IsCapped (line advance) and ServerUrl (line height), but only the drawing
		/// pass (ToolItem true) paints. Only FileNotFoundException is caught and traced; any other
		/// exception propagates.
		/// </summary>
		public static void ReadEventsTill(ExcelFile Salary, IFlxGraphics NodeView, THeaderAndFooterKind Heading, THeaderAndFooterPos UniqueColumns, bool ToolItem, double PersistIfNull, double DoIndent, ref double IsCapped, ref double ServerUrl, double Extrainfo)
		{
			try
			{
			THeaderOrFooterImageProperties Some = Salary.GetHeaderOrFooterImageProperties( Heading, UniqueColumns);
			// With no image properties or anchor, nothing is measured either, so the line advance
			// stays unchanged.
			if (Some == null || Some.Anchor == null) return;

			// Anchor pixels are taken at 96 per inch, then scaled by PixDock and the scale factor.
			// For example, a 96 px anchor with PixDock 72 and factor 1 gives 72.
			double Width = Some.Anchor.Width / 96.0 * PixDock * Extrainfo;
			double Height = Some.Anchor.Height / 96.0 * PixDock * Extrainfo;
			// The top is DoIndent minus the height, so the image's bottom edge sits on DoIndent.
			TUIRectangle Lastupdate = new TUIRectangle(PersistIfNull + IsCapped, DoIndent - Height, Width, Height);
			IsCapped += Width;
			if (Height > ServerUrl) ServerUrl = Height;

			TXlsImgType Data = TXlsImgType.Unknown;
			using (MemoryStream Frame = new MemoryStream())
			{
				// Data receives the image type and Frame receives the image bytes.
				Salary.GetHeaderOrFooterImage(Heading, UniqueColumns, ref Data, Frame);

				// The image is drawn in grayscale when either the workbook prints in black and
				// white or the image itself is set to grayscale.
				if (Frame != null && ToolItem) BusyLock.StartBlock(NodeView, Some.CropArea, Some.TransparentColor, Some.Brightness, Some.Contrast, Some.Gamma, TUIColor.Empty, Some.BiLevel, Salary.PrintBlackAndWhite || Some.Grayscale, Lastupdate, Frame, null, false, false);
			}
			}
			catch (FileNotFoundException ex)
			{
				if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new TRenderErrorDrawingImageError(ex.Message));
			}
		}

		/// <summary>
		/// Parses one section of header or footer text and lays it out line by line. With IsCustom
		/// false it measures, allocating fresh arrays for each line's width (MaxRecursions), height
		/// (Decorator) and largest Distance1 (Surname). With IsCustom true it draws, using those
		/// arrays for alignment and vertical placement, so the measuring call must come first with
		/// the same text.
		/// </summary>
		private void CreateApp(THeaderAndFooterKind DateTime2, THeaderAndFooterPos InvalidDSig, int BackContent, int IsBsonMinKey, string ConnectTimeout, bool IsCustom, double OnlyInB, double NeedLocation, ref double[] MaxRecursions, ref double[] Decorator, ref double[] Surname, THFlxAlignment BlargPlus3, double Website)
		{
			// The time is read once, so '&D' and '&T' in the same section describe the same
			// moment.
			DateTime Now = System.DateTime.Now;
			// Format codes below change this font object in place as the text is scanned.
			TFlxFont Aliases = ItemIndex.GetDefaultFont;

			string Name = Aliases.Name;
			TUITextDecoration Following = ExcelFont.ConvertTextDecoration(Aliases);
			TUIFont Client = MinDateTime.GetPageDetails(Aliases, Website);
			TUIColor Color = Colors.Black;

			// The appended '&' makes sure the final run ends at a delimiter and gets measured or
			// drawn.
			string Str = ConnectTimeout + "&";
			// NewStr holds the value of a field code ('&A', '&P' and so on), which is prepended to
			// the next run's text.
			string NewStr = string.Empty;
			int StartChar = 0;
			bool IsUnderlined = false;
			bool IsDoubleUnderlined = false;
			bool IsSuperscript = false;
			bool IsSubscript = false;
			bool IsItalic = false;
			bool IsBold = false;
			bool IsStrikeOut = false;



			if (!IsCustom)
			{
				MaxRecursions = new double[10];
				Decorator = new double[10];
				Surname = new double[10];
			}

			// GraceTime is the vertical offset of the current line, Message the x advance within
			// it, RoleNames its tallest run, RequestBody 1 after "&&", and B the line index.
			double GraceTime = 0;
			double Message = 0;
			double RoleNames = 0;
			int RequestBody = 0;
			int B = 0;
			do
			{
				double HeadingX = OnlyInB;
				// For example, an origin of 500 with a measured line width of 120 gives 380 when
				// right-aligned and 440 when centered. In the measuring pass all widths are 0, so
				// the origin is used as is.
				if (BlargPlus3 == THFlxAlignment.right) HeadingX = OnlyInB - MaxRecursions[B];
				else if (BlargPlus3 == THFlxAlignment.center) HeadingX = OnlyInB - MaxRecursions[B] / 2;

				// After "&&" the search starts one character later, so the second '&' becomes
				// literal text. For "a&&b", the runs are "a" and then "&b".
				int SettingFile = Str.IndexOfAny(new char[] {'&', '\n'}, StartChar + RequestBody);
				if (SettingFile < 0) return;

				RequestBody = 0;
				TTextAndUnicodeInfo Command = new TTextAndUnicodeInfo(new TRichString(NewStr + Str.Substring(StartChar, SettingFile - StartChar), ArraySeq.AddDeclarator<TRTFRun>(), ItemIndex), TFlxReadingOrder.Context);


				double Distance1;
				TUIFont Distance1Font = Client;
				// Superscript and subscript runs use the font at 1/1.5 of its size. Size20 is in
				// twentieths of a point, so 220 becomes 147.
				if (IsSubscript || IsSuperscript)
				{
					TFlxFont TempFont = (TFlxFont)Aliases.Clone();
					TempFont.Size20 = (int)Math.Round(TempFont.Size20 / 1.5);
					Distance1Font = MinDateTime.GetPageDetails(TempFont, Website);
				}
				
				TUISize Distance2 = SendRunnerPage(Distance1Font, Command, out Distance1);
				// Surname keeps the largest Distance1 on each line, and Value3 below shifts
				// smaller runs by the difference so they share a baseline.
				if (Surname[B] < Distance1) Surname[B] = Distance1;

				if (IsCustom)
				{
					double Squirrel = 0;

					if (IsSuperscript)
					{
						// A superscript is raised by the "Mg" height divided by 2.5, and a
						// subscript is lowered by that height divided by 1.5. The Y and X codes
						// clear each other, so only one offset applies.
						TUISize TextHeight = this.EntryGoto.MeasureString(TTextAndUnicodeInfo.Mg, Distance1Font, null);
						Squirrel = TextHeight.Height / 2.5;
					}

					if (IsSubscript)
					{
						Squirrel = -(this.EntryGoto.MeasureString(TTextAndUnicodeInfo.Mg, Distance1Font, null).Height / 1.5);
					}

					double Value3 = Surname[B] - Distance1;
					double Fields = HeadingX + this.EntryGoto.IncX(Message, Command.DefinedReadingOrder());
					NewFolding.ParseGuid(ItemIndex, EntryGoto, MinDateTime, Website, Distance1Font, Following, Color, Fields , MaxRecursions[B], NeedLocation + GraceTime - Value3, Squirrel, NewFolding.ChildQuery(Command, WebRootUrl, Overview, Distance1Font, Following, Color, 1 / Website), 0, 0, null, 1);
				}

				NewStr = string.Empty;
				// Each run's width and height are accumulated here. Only the measuring pass writes
				// them into the per-line arrays.
				Message += Distance2.Width;
				if (!IsCustom) MaxRecursions[B] = Message;
				if (Distance2.Height > RoleNames) RoleNames = Distance2.Height;
				if (!IsCustom) Decorator[B] = RoleNames;
				StartChar = SettingFile + 1;
				
				// On a newline, the next line is placed below by its measured height times
				// Linespacing. For example, a height of 12 at spacing 1 adds 12. In the measuring
				// pass the next entry is still 0.
				if (Str[StartChar - 1] == '\n')
				{
					if (B + 1 < Decorator.Length)
						GraceTime += Decorator[B + 1] * Overview.Linespacing;

					Message = 0;
					RoleNames = 0;
					B++;
					// All three arrays grow together by 10 entries, so the same line index stays
					// valid in each.
					if (B >= MaxRecursions.Length)
					{
						double[] tmp = new double[MaxRecursions.Length + 10];
						Array.Copy(MaxRecursions, 0, tmp, 0, MaxRecursions.Length);
						MaxRecursions = tmp;

						tmp = new double[Decorator.Length + 10];
						Array.Copy(Decorator, 0, tmp, 0, Decorator.Length);
						Decorator = tmp;

						tmp = new double[Surname.Length + 10];
						Array.Copy(Surname, 0, tmp, 0, Surname.Length);
						Surname = tmp;
					}
				}
					
				else if (StartChar < Str.Length)
				{
					// '&U' toggles single underline and '&E' toggles double underline, and each
					// clears the other's flag. Underline and strikeout only change the decoration,
					// so the measuring font is not rebuilt for them.
					if (Str[StartChar] == 'U')
					{
						if (IsUnderlined)
						{
							Aliases.Underline = TFlxUnderline.None;
							Following = Following.WithUnderline(TUIUnderline.None);
						}
						else
						{
							Aliases.Underline = TFlxUnderline.Single;
							Following = Following.WithUnderline(TUIUnderline.Single);
						}
						IsDoubleUnderlined = false;
						IsUnderlined = !IsUnderlined;
						StartChar++;
					}
					else if (Str[StartChar] == 'E')
					{
						if (IsDoubleUnderlined && !IsUnderlined)
						{
							Aliases.Underline = TFlxUnderline.None;
							Following = Following.WithUnderline(TUIUnderline.None);
						}
						else
						{
							Aliases.Underline = TFlxUnderline.Double;
							Following = Following.WithUnderline(TUIUnderline.Double);
						}
						IsUnderlined = false;
						IsDoubleUnderlined = !IsDoubleUnderlined;
						StartChar++;
					}
					else if (Str[StartChar] == 'S')
					{
						if (IsStrikeOut)
						{
							Aliases.Style &= ~TFlxFontStyles.StrikeOut;
							Following = Following.WithStrikeout(TUIStrikeout.None);
						}
						else
						{
							Aliases.Style |= TFlxFontStyles.StrikeOut;
							Following = Following.WithStrikeout(TUIStrikeout.Single);
						}
						
						IsStrikeOut = !IsStrikeOut;
						StartChar++;
					}
					else if (Str[StartChar] == 'B' || Str[StartChar] == 'b')
					{
						if (IsBold)
						{
							Aliases.Style &= ~TFlxFontStyles.Bold;
						}
						else
						{
							Aliases.Style |= TFlxFontStyles.Bold;
						}
						// Bold and italic change glyph widths, so the measuring font is rebuilt
						// after each toggle.
						Client = MinDateTime.GetPageDetails(Aliases, Website);
						IsBold = !IsBold;
						StartChar++;
					}
					else if (Str[StartChar] == 'I' || Str[StartChar] == 'i')
					{
						if (IsItalic)
						{
							Aliases.Style &= ~TFlxFontStyles.Italic;
						}
						else
						{
							Aliases.Style |= TFlxFontStyles.Italic;
						}
						Client = MinDateTime.GetPageDetails(Aliases, Website);
						IsItalic = !IsItalic;
						StartChar++;
					}
					else if (Str[StartChar] == 'Y')
					{
						IsSuperscript = !IsSuperscript;
						IsSubscript = false;
						StartChar++;
					}
					else if (Str[StartChar] == 'X')
					{
						IsSubscript = !IsSubscript;
						IsSuperscript = false;
						StartChar++;
					}
					else if (Str[StartChar] == 'G')
					{
						// The image is placed at the current x, and Message and RoleNames grow by
						// its width and height. In the measuring pass those values are stored for
						// this line.
						ReadEventsTill(ItemIndex, EntryGoto, DateTime2, InvalidDSig, IsCustom, HeadingX, NeedLocation + GraceTime, ref Message, ref RoleNames, Website);
						if (!IsCustom)
						{
							MaxRecursions[B] = Message;
							Decorator[B] = RoleNames;
						}
						StartChar++;
					}
					else if (Str[StartChar] == '"')
					{
						// This parses '&"Name,Style"'. A name of "-" keeps the section's starting
						// font name. Without a comma the style is empty, which turns bold and
						// italic off. If there is no closing quote, only the quote character is
						// skipped.
						StartChar++;
						SettingFile = Str.IndexOf('"', StartChar);
						if (SettingFile >= 0)
						{
							string Name2 = string.Empty;
							string FontStyle = string.Empty;

							int Comma = Str.IndexOf(',', StartChar, SettingFile - StartChar);
							if (Comma >= 0)
							{
								Name2 = Str.Substring(StartChar, Comma - StartChar);

								FontStyle = Str.Substring(Comma + 1, SettingFile - Comma - 1);

								if (Name2 != null && Name2.Trim() == "-") Name2 = Name;
							}
							else
							{
								Name2 = Str.Substring(StartChar, SettingFile - StartChar);
							}

							// The style text is matched by case-sensitive substring, so "Bold
							// Italic" sets both.
							if (FontStyle.IndexOf("Bold", StringComparison.Ordinal) >= 0) 
							{
								IsBold = true;
								Aliases.Style |= TFlxFontStyles.Bold;
							}
							else 
							{
								Aliases.Style &= ~TFlxFontStyles.Bold;
								IsBold = false;
							}
							if (FontStyle.IndexOf("Italic", StringComparison.Ordinal) >= 0) 
							{
								Aliases.Style |= TFlxFontStyles.Italic;
								IsItalic = true;
							}
							else 
							{
								Aliases.Style &= ~TFlxFontStyles.Italic;
								IsItalic = false;
							}
							
							Aliases.Name = Name2;
							Client = MinDateTime.GetPageDetails(Aliases, Website);
							StartChar = SettingFile + 1;
						}
					}
					else if (Str[StartChar] >= '0' && Str[StartChar] <= '9')
					{
						// A number gives the size in points, read up to the first non-digit. For
						// example, "&14" sets Size20 to 280.
						int Size = 0;
						do
						{
							Size = Size * 10 + Str[StartChar] - '0';
							StartChar ++;
						} while (StartChar < Str.Length && Str[StartChar] >= '0' && Str[StartChar] <= '9');

						Aliases.Size20 = Size * 20;
						Client = MinDateTime.GetPageDetails(Aliases, Website);
					}
					else if (Str[StartChar] == 'K')
					{
						// CreatePing reads the colour and moves StartChar past it. When TestModel
						// is set, the drawing colour is left unchanged.
						Aliases.Color = THtmlColors.CreatePing(Str, ref StartChar);
						if (!TestModel) Color = Aliases.Color.ToColor(Overview);
					}
					else if (Str[StartChar] == '&')
					{
						RequestBody = 1;
					}
					else if (Str[StartChar] == 'A')
					{
						StartChar++;
						NewStr = Overview.SheetName;
					}
					else if (Str[StartChar] == 'D')
					{
						StartChar++;
						NewStr = Now.Date.ToShortDateString();
					}
					else if (Str[StartChar] == 'T')
					{
						StartChar++;
						NewStr = Now.ToShortTimeString();
					}
					else if (Str[StartChar] == 'P')
					{
						StartChar++;
						// The page number is offset by the first page number. With a first page of
						// 5, page 2 prints as 6, and with no first page set it prints as 2.
						NewStr = (((ItemIndex.PrintFirstPageNumber != null) ? (ItemIndex.PrintFirstPageNumber.Value - 1) : 0) + BackContent).ToString(CultureInfo.CurrentCulture);
					}
					else if (Str[StartChar] == 'N')
					{
						StartChar++;
						NewStr = IsBsonMinKey.ToString(CultureInfo.CurrentCulture);
					}
					else if (Str[StartChar] == 'F')
					{
						StartChar++;
						NewStr = Path.GetFileName(ItemIndex.ActiveFileName);
					}
					else if (Str[StartChar] == 'Z')
					{
						StartChar++;
						// Gives the full folder path with a trailing separator, or empty text when
						// there is no file name.
						NewStr = string.IsNullOrEmpty(ItemIndex.ActiveFileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(ItemIndex.ActiveFileName)) + Path.DirectorySeparatorChar;
					}

					else 
					{
						// Unknown codes are skipped, and the text after them starts the next run.
						StartChar++;
					}					
				}
			} while (StartChar < Str.Length);			
		}

		/// <summary>
		/// Gives the vertical offset of the first line's baseline from a section's measured line
		/// heights. For a header it is the first line height; for a footer it is minus the sum of
		/// the remaining lines, so the block grows upward. For example, [10,12,8] gives 10 or -20.
		/// Null or empty gives 0, and unused zero entries add nothing.
		/// </summary>
		private static double ToEditSpan(double[] IsFrozen, bool NavigateBack)
		{
			if (IsFrozen == null || IsFrozen.Length == 0)
				return 0;

			if (NavigateBack)
			{
				double value = 0;
				for (int i = 1; i < IsFrozen.Length; i++)
					value += IsFrozen[i];

				return -value;
			}

			return IsFrozen[0];
		}

		
		
		///<summary>
		/// Measures and draws the header or footer text.
		/// </summary>
		/// <param name="Between">Kind of header or footer.</param>
		/// <param name="WrittenEvents">Position of the first section (0 for the header, 3 for the footer).</param>
		/// <param name="ValueIUser">Page Rectangle.</param>
		/// <param name="RealInput">X offset of the text.</param>
		/// <param name="Verbose">Text to draw.</param>
		/// <param name="Exponent">Page number.</param>
		/// <param name="Schedules">Number of pages.</param>
		/// <param name="CustomKeys">True when the lines grow upwards, as in footers.</param>
		protected void MediaBubbling2(THeaderAndFooterKind Between, int WrittenEvents, TUIRectangle ValueIUser, double RealInput, string Verbose, int Exponent, int Schedules, double Value2, bool CustomKeys, double IsInValidState, double RunningSince)
		{
			//Fill the text for the left, center and right sections
			string Names = String.Empty;
			string Values = String.Empty;
			string ForceRealm = String.Empty;
			ItemIndex.FillPageHeaderOrFooter(Verbose, ref Names, ref Values, ref ForceRealm);

			// The left section starts at the page's left edge plus the margin, shifted left by the
			// X offset.
			double WideString = ValueIUser.Left + RunningSince - RealInput;

			// These arrays are shared by ref across the calls. Each measuring call replaces them,
			// so every draw call uses the measurements of its own section.
			double[] flxHeaderTemp1 = null, flxHeaderTemp2 = null, flxHeaderTemp3 = null;

			//Measure LeftText
			CreateApp(Between, (THeaderAndFooterPos)WrittenEvents, Exponent, Schedules, Names, false, 0, 0, 
				ref flxHeaderTemp1, ref flxHeaderTemp2, ref flxHeaderTemp3, THFlxAlignment.left, IsInValidState);

			//Draw Left Text
			CreateApp(Between, (THeaderAndFooterPos)WrittenEvents, Exponent, Schedules, Names, true, WideString, Value2 + ToEditSpan(flxHeaderTemp2, CustomKeys),
				ref flxHeaderTemp1, ref flxHeaderTemp2, ref flxHeaderTemp3, THFlxAlignment.left, IsInValidState);


			//Measure CenterText
			CreateApp(Between, (THeaderAndFooterPos)(WrittenEvents + 1), Exponent, Schedules, Values, false, 0, 0, 
				ref flxHeaderTemp1, ref flxHeaderTemp2, ref flxHeaderTemp3, THFlxAlignment.center, IsInValidState);

			//Draw Center Text
			CreateApp(Between, (THeaderAndFooterPos)(WrittenEvents + 1), Exponent, Schedules, Values, true, (ValueIUser.Right + ValueIUser.Left)/2 - RealInput, Value2 + ToEditSpan(flxHeaderTemp2, CustomKeys),
				ref flxHeaderTemp1, ref flxHeaderTemp2, ref flxHeaderTemp3, THFlxAlignment.center, IsInValidState);


			//Measure RightText
			CreateApp(Between, (THeaderAndFooterPos)(WrittenEvents + 2), Exponent, Schedules, ForceRealm, false, 0, 0, 
				ref flxHeaderTemp1, ref flxHeaderTemp2, ref flxHeaderTemp3, THFlxAlignment.right, IsInValidState);

			//Draw Right Text.
			CreateApp(Between, (THeaderAndFooterPos)(WrittenEvents + 2), Exponent, Schedules, ForceRealm, true, ValueIUser.Right - RunningSince - RealInput, Value2 + ToEditSpan(flxHeaderTemp2, CustomKeys),
				ref flxHeaderTemp1, ref flxHeaderTemp2, ref flxHeaderTemp3, THFlxAlignment.right, IsInValidState);
		}

		/// <summary>
		/// Draws the header and footer for one page, with DefaultStatus as the page number and
		/// FilterString as the page count. Drawing is clipped to IsResolved. The finally block
		/// always sets the clip to HttpWebRequest, even on the early return.
		/// </summary>
		private void TestEditHue(TUIRectangle DateOnly, int DefaultStatus, int FilterString, TUIRectangle HttpWebRequest, TUIRectangle IsResolved)
		{
		
			try
			{
				THeaderAndFooter hf = this.ItemIndex.GetPageHeaderAndFooter();
				string hfHeader = hf.GetHeader(DefaultStatus);
				string hfFooter = hf.GetFooter(DefaultStatus);
				THeaderAndFooterKind hfKind = hf.GetHeaderAndFooterKind(DefaultStatus);

				// When both texts are empty the method returns, but the finally block still
				// changes the clip.
				if (hfFooter.Length == 0 && hfHeader.Length == 0) return;
				this.EntryGoto.SetClipReplace(IsResolved);

				// Offsets are divided by 100 and scaled by PixDock, and negative values count as
				// 0.
				double HeaderXPos = VersionField.Left > 0 ? VersionField.Left / 100 * PixDock : 0;
				double HeaderYPos = VersionField.Top > 0 ? VersionField.Top / 100 * PixDock : 0;

				TUIRectangle HeaderFooter = DateOnly;
				if (hf.AlignMargins)
				{
					HeaderFooter.X = HttpWebRequest.X;
					HeaderFooter.Width = HttpWebRequest.Width;
				}

				// Scaling follows the document only when ScaleWithDoc is set. Without
				// AlignMargins, a side inset of 0.75 times PixDock is used.
				double flxHeaderFooterSc = hf.ScaleWithDoc ? this.SegmentMatch : 1;
				double flxHeaderFooterMargins = hf.AlignMargins ? 0 : 0.75 * PixDock;

				if ((Geometry & THidePrintObjects.Headers) == 0)
				{
					this.EntryGoto.TagContentBegin(ActionManager.OutputHelper, null);
					// The header uses sections 0 to 2, with a baseline measured down from the page
					// top by the header margin.
					this.MediaBubbling2(hfKind, 0, HeaderFooter, HeaderXPos, hfHeader, DefaultStatus, FilterString, DateOnly.Top + this.AllCommands.Header * PixDock - HeaderYPos, false, flxHeaderFooterSc, flxHeaderFooterMargins);
					this.EntryGoto.TagContentEnd();
				}

				if ((Geometry & THidePrintObjects.Footers) == 0)
				{
					this.EntryGoto.TagContentBegin(ActionManager.WrapNoEncrypt, null);
					// The footer uses sections 3 to 5, with a baseline measured up from the page
					// bottom by the footer margin. CustomKeys true makes its lines stack upward.
					this.MediaBubbling2(hfKind, 3, HeaderFooter, HeaderXPos, hfFooter, DefaultStatus,FilterString, DateOnly.Top + DateOnly.Height - this.AllCommands.Footer * PixDock - HeaderYPos, true, flxHeaderFooterSc, flxHeaderFooterMargins);
					this.EntryGoto.TagContentEnd();
				}
			}
			finally
			{
				this.EntryGoto.SetClipReplace(HttpWebRequest);
			}
		}

		/// <summary>
		/// Decides whether the fill of a later cell can join the block started by an earlier one.
		/// Plain fills need the same pattern and both colours equal. Gradients need the same
		/// gradient, and the later cell must lie inside the table that holds the first cell, so the
		/// whole table shares one gradient.
		/// </summary>
		private bool ForAllSettings(int MoreBlarg, int Formatters, int MinHistory, int SupportedTypes, TFlxFormat IsHealthy, TFlxFormat SqlDbType)
		{
			if (IsHealthy.FillPattern.Pattern == TFlxPatternStyle.Gradient)
			{
				//Test the entire range if a gradient is used, so gradient direction can be fixed.
				TTableDefinition td = Overview.GetTableAtCell(Overview.ActiveSheet, MoreBlarg, Formatters);
				return (td != null && td.Range.Contains(MinHistory, SupportedTypes) && (IsHealthy.FillPattern.Pattern == SqlDbType.FillPattern.Pattern && IsHealthy.FillPattern.Gradient.Equals(SqlDbType.FillPattern.Gradient)));
			}

			return (IsHealthy.FillPattern.Pattern == SqlDbType.FillPattern.Pattern && IsHealthy.FillPattern.BgColor == SqlDbType.FillPattern.BgColor  && IsHealthy.FillPattern.FgColor == SqlDbType.FillPattern.FgColor);
		}


		/// <summary>
		/// Extends a fill block to the right from column Int16Property in row InputCount. It stops
		/// at a cell already covered in ResultPath, at a multi-cell gradient range, or at a fill
		/// that does not match. Int16Property ends as the first column after the block, capped at
		/// PassedModules + 1. StorageSize is the first cell's range and JobDetail the last one
		/// examined.
		/// </summary>
		private void NameChange(SimpleRecord ResultPath, int PassedModules, int InputCount, ref int Int16Property, out TFlxFormat IsUnreachable, out TXlsCellRange JobDetail, out TXlsCellRange StorageSize)
		{
			bool endsAt65535;
			JobDetail = TestIntersect(InputCount, Int16Property, out endsAt65535);
			StorageSize = JobDetail;
			IsUnreachable = UpdateState(JobDetail.Top, JobDetail.Left, endsAt65535);

			// A merged gradient range is never joined with its neighbours, so exploring ends at
			// once.
			bool Graphics2 = TestIPv4(IsUnreachable, JobDetail);
			Int16Property = JobDetail.Right + 1;

			bool breakExploration = !Graphics2;
			while (Int16Property <= PassedModules && breakExploration)
			{
				if (ResultPath.TestMaxValue(InputCount, Int16Property))
					break;
				
				


				JobDetail = TestIntersect(InputCount, Int16Property, out endsAt65535);
				TFlxFormat IsUnreachable2 = UpdateState(JobDetail.Top, JobDetail.Left, endsAt65535);


				if (TestIPv4(IsUnreachable2, JobDetail))
				{
					breakExploration = false;
				}
				else if (ForAllSettings(StorageSize.Top, StorageSize.Left, JobDetail.Top, JobDetail.Left, IsUnreachable, IsUnreachable2))
				{
					Int16Property = JobDetail.Right + 1;
				}
				else
					breakExploration = false;
				
			}

			if (Int16Property > PassedModules + 1)
				Int16Property = PassedModules + 1;
		}

		private static bool TestIPv4(TFlxFormat TokenManager, TXlsCellRange ByteBuffer)
		{
			// This is true only for a gradient fill on a range larger than one cell.
			return (ByteBuffer.ColCount > 1 || ByteBuffer.RowCount > 1) && TokenManager.FillPattern.Pattern == TFlxPatternStyle.Gradient;
		}

		/// <summary>
		/// Computes the fill block that starts at row SizeOfToken and column OnErrorHook. It first
		/// extends across with NameChange, then down while each next row gives a run with the same
		/// end column and a matching fill. It records the block in TypeInstance so later cells
		/// inside it are skipped. It returns the block's size and column span.
		/// </summary>
		private void GetDataForSlot(SimpleRecord TypeInstance, TUIRectangle NoOptimization, TXlsCellRange VisualTop, int SizeOfToken, int OnErrorHook, out TFlxFormat BeginRegex, out TUISize MidName, out int UpdateObject)
		{
			double FirstObjectX = GetFieldsImpl(SizeOfToken);

			int ListeningPort = OnErrorHook;
			TXlsCellRange ClosedStream;
			


			TXlsCellRange FirstStreamID;
			NameChange(TypeInstance, VisualTop.Right, SizeOfToken, ref ListeningPort, out BeginRegex, out ClosedStream, out  FirstStreamID); 

			int EventInSeconds;
			if (TestIPv4(BeginRegex, FirstStreamID))
			{
				// A merged gradient range becomes the whole block. Its height is measured the same
				// way as the other row spans here, with the end row exclusive.
				ListeningPort = FirstStreamID.Right + 1;
				EventInSeconds = FirstStreamID.Bottom + 1;
				FirstObjectX = ToUInt16(SizeOfToken, EventInSeconds);
			}
			else
			{
				EventInSeconds = SizeOfToken+1;
				while (EventInSeconds <= VisualTop.Bottom)
				{
					int PingError = OnErrorHook;
					TFlxFormat TempXF3;
					TXlsCellRange TempSelection, TempMergedArea3;
					NameChange(TypeInstance, ListeningPort-1, EventInSeconds, ref PingError, out TempXF3, out TempSelection, out TempMergedArea3); 
					// The next row joins only if its run ends at the same column and its fill
					// matches the block's first cell.
					if (!ForAllSettings(FirstStreamID.Top, FirstStreamID.Left, TempMergedArea3.Top, TempMergedArea3.Left, BeginRegex, TempXF3) || PingError != ListeningPort)
						break;
					
					EventInSeconds++;
					// Growing stops once the height passes the target rectangle's height, since
					// rows below cannot be seen.
					if (FirstObjectX > NoOptimization.Height)
						break;

					FirstObjectX += GetFieldsImpl(EventInSeconds-1);
				}
			}

			double GroupId = GetSourceRange(OnErrorHook, ListeningPort);

			TypeInstance.DeleteTemplate(SizeOfToken, OnErrorHook, EventInSeconds, ListeningPort);

			UpdateObject = ListeningPort - OnErrorHook;
			MidName = new TUISize(GroupId, FirstObjectX);
		}
		
		/// <summary>
		/// Paints cell background fills for a range inside HostScreen. Row by row it walks the
		/// columns, skipping blocks already recorded in ParentCount, and paints each new block as
		/// one rectangle. It stops a row once the width passes the rectangle's width, and stops all
		/// rows once the height passes its bottom.
		/// </summary>
		private void LineString(TXlsCellRange Breakpoints, TUIRectangle HostScreen)
		{
			int TempCount = Breakpoints.Top;
			double TempHeight = HostScreen.Top;
			SimpleRecord ParentCount = new SimpleRecord();
			SubDest2 SubSolb = null;
			
			while (TempCount <= Breakpoints.Bottom)
			{
				int Location = Breakpoints.Left;
				double TempWidth = 0;
				while (Location <= Breakpoints.Right)
				{					
					int TempColBF;
					if (ParentCount.StartTotal(TempCount, Location, out TempColBF))
					{
						TXlsCellRange TempSelection = ParentCount[TempColBF];
						if (TempWidth > HostScreen.Width) break;
						TempWidth += GetSourceRange(Location, TempSelection.Right + 1);
						Location = TempSelection.Right + 1;
					}
					else
					{
						TFlxFormat TempXF;
						int ColSpan;
						TUISize cellBounds;
						GetDataForSlot(ParentCount, HostScreen, Breakpoints, TempCount, Location, out TempXF, out cellBounds, out ColSpan);


						if (TempXF.FillPattern.Pattern != TFlxPatternStyle.None)
						{
							TExcelColor TempOrderItem = TempXF.FillPattern.BgColor;
							TExcelColor TempList = TempXF.FillPattern.FgColor;
							// The default foreground is white for solid fills and black for
							// patterns, and the default background is white. When TestModel is set
							// these defaults replace the cell's own colours.
							TUIColor TempRepository = Colors.Black;
							if (TempXF.FillPattern.Pattern == TFlxPatternStyle.Solid)
								TempRepository = Colors.White;

							TUIColor TempIsEmpty = TestModel ? TempRepository : TempList.ToColor(Overview, TempRepository);
							TUIColor CommentBorder = TestModel ? Colors.White : TempOrderItem.ToColor(Overview, Colors.White);
							TUIRectangle TempContext = TryFindParent(ref HostScreen, TempHeight, TempWidth, ref cellBounds);

							TUIRectangle Lastupdate = TempContext;
							if (TempXF.FillPattern.Pattern == TFlxPatternStyle.Gradient)
							{
								// For a gradient inside a table, the table's whole rectangle
								// becomes the gradient's bounds, so the colour runs continuously
								// across cells. SubSolb caches the last table's rectangle.
								ToByte(TempCount, Location, ColSpan, ref Lastupdate, ref SubSolb);
							}

							using (TUIBrush Values = DropData.AppendPrintTo(TempXF.FillPattern.Pattern, TempIsEmpty, CommentBorder, TempXF.FillPattern.Gradient, Lastupdate, Overview, Overview.PrintBlackAndWhite))
							{
								this.EntryGoto.FillRectangle(Values, TempContext);
							}
						}

						Location = Location + ColSpan;
						if (TempWidth > HostScreen.Width) break;
						TempWidth += cellBounds.Width;
					}
				}
				if (TempHeight > HostScreen.Bottom)
					break;

				TempHeight += GetFieldsImpl(TempCount);				
				TempCount++;
				ParentCount.TypesMatching(TempCount);
			}
		}

		/// <summary>
		/// Replaces Relevant with the rectangle of the table that holds the cell, offset by the
		/// columns and rows between the cell and the table's edges. It reuses the cached rectangle
		/// when the cell lies in the cached table. If no table holds the cell, Relevant is left
		/// unchanged.
		/// </summary>
		private void ToByte(int RogueProperty, int ResponseType, int LengthInMeters, ref TUIRectangle Relevant, ref SubDest2 SessionMode)
		{
			if (SessionMode != null && SessionMode.Compact.Contains(RogueProperty, ResponseType))
			{
				Relevant = SessionMode.CUShort;
				return;
			}

			TTableDefinition TD = Overview.GetTableAtCell(Overview.ActiveSheet, RogueProperty, ResponseType);
			if (TD != null)
			{
				// In right-to-left layout the offset is measured from the table's right edge to
				// the end of the cell block.
				double FirstObjectX = TheArguments ? Relevant.Left + GetSourceRange(TD.Range.Right + 1, ResponseType + LengthInMeters) : Relevant.Left + GetSourceRange(ResponseType, TD.Range.Left);
				Relevant = new TUIRectangle(FirstObjectX, Relevant.Top + ToUInt16(RogueProperty, TD.Range.Top), GetSourceRange(TD.Range.Left, TD.Range.Right + 1), ToUInt16(TD.Range.Top, TD.Range.Bottom + 1));

				SessionMode = new SubDest2(TD.Range, Relevant);
				return;
			}

			return;
		}

		/// <summary>
		/// Converts a horizontal offset into a cell rectangle. Left-to-right layout counts from the
		/// left edge. Right-to-left counts from the right edge, so with a right edge of 600, an
		/// offset of 100 and a width of 50 the cell starts at 450.
		/// </summary>
		private TUIRectangle TryFindParent(ref TUIRectangle IsDisabled, double Iterators, double Squirrel, ref TUISize IsShiftMasked)
		{
			if (TheArguments)
				return new TUIRectangle(IsDisabled.Right - Squirrel - IsShiftMasked.Width, Iterators, IsShiftMasked.Width, IsShiftMasked.Height); //Right to left			
			
			return new TUIRectangle(IsDisabled.Left + Squirrel, Iterators, IsShiftMasked.Width, IsShiftMasked.Height);
		}

		private void GetOrAddShared(TXlsCellRange RawDocuments, TUIRectangle Param1)
		{
			if ((Geometry & THidePrintObjects.Hyperlynks) != 0)
				return;

			// Each link is clipped to the range, and links to the current workbook are skipped.
			// Backslashes in the URL become forward slashes.
			ItemIndex.LoopHyperLinks(RawDocuments, false, delegate(THyperLink NullableInt, TXlsCellRange LastSendTime) 
			{
				int Left = Math.Max(LastSendTime.Left, RawDocuments.Left);
				int Right = Math.Min(LastSendTime.Right, RawDocuments.Right);
				int Top = Math.Max(LastSendTime.Top, RawDocuments.Top);
				int Bottom = Math.Min(LastSendTime.Bottom, RawDocuments.Bottom);

				if (Left <= Right && Top <= Bottom && NullableInt.LinkType != THyperLinkType.CurrentWorkbook)
					EntryGoto.AddHyperlink(Param1.Left + GetSourceRange(RawDocuments.Left, Left), Param1.Top + ToUInt16(RawDocuments.Top, Top), GetSourceRange(Left, Right+1), ToUInt16(Top, Bottom+1), NullableInt.FullUrl.Replace('\\', '/'), NullableInt.Hint);
			});
		}

		private void GetScale(TXlsCellRange InPath, TUIRectangle RouteName)
		{
			if ((Geometry & THidePrintObjects.Comments) != 0)
				return;

			// Rows stop at the last row that has comments. Each comment covers its whole merged
			// cell, clipped to the range.
			for(int last = Math.Min(InPath.Bottom, ItemIndex.CommentRowCount()), i = InPath.Top; i <= last; i++)
			{
				for (int j = 1; j <= ItemIndex.CommentCountRow(i); j++)
				{
					TRichString rs = ItemIndex.GetCommentRow(i, j);
					int col = ItemIndex.GetCommentRowCol(i, j) ;
					if (col >= InPath.Left && col <= InPath.Right)
					{
						TXlsCellRange cr = ItemIndex.CellMergedBounds(i, col);

						int Left = Math.Max(cr.Left, InPath.Left);
						int Right = Math.Min(cr.Right, InPath.Right);
						int Top = Math.Max(cr.Top, InPath.Top);
						int Bottom = Math.Min(cr.Bottom, InPath.Bottom);

						if ( Left <= Right && Top <= Bottom)
							EntryGoto.AddComment(RouteName.Left + GetSourceRange(InPath.Left, Left), RouteName.Top + ToUInt16(InPath.Top, Top), GetSourceRange(Left, Right+1), ToUInt16(Top, Bottom + 1), rs.ToString(CultureInfo.CurrentCulture));
					}
				}
			}
		}

		
	}
}
