/*
 * Works out numeric, category and date axis scales for chart rendering, then lays out the bars of
 * one series with their data labels and error-bar anchors. The axis routines read and write fields
 * of a shared UserCast: step fields (BorderFrame, JobName), bounds (Duration/MaxValueCount and
 * NameBytes/LastMouseClick), a crossing value (MacroRecorder) and a half-category offset
 * (WorkingSet). Each routine ends with OnStateChanged, which pulls the crossing back inside the
 * final bounds. GetAttribute then reads those fields to turn each data value into a bar rectangle.
 * It hands the rectangle to AttachTokens to place the label and records points for series lines
 * and error bars.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using Math = System.Math;

namespace FlexCel.Render
{
	internal partial class NLogEvents: PortableServer
	{
		/// <summary>
		/// Sets the major step, the minor step and the rounded bounds of a numeric axis. Returns
		/// early when the step is zero, so no rounding, capping or crossing clamp happens then.
		/// </summary>
		static private void BinaryText(MailTarget ChildSpaces, TUIRectangle JsonEncode, JsonException BindName, double ArrayProperty, UserCast GoToFileReturn, bool ServerUrl)
		{
			ListAllAsync(GoToFileReturn, GoToFileReturn.Explicit, GoToFileReturn.JobExecDates);
			AddStatement(ChildSpaces, JsonEncode, BindName, ArrayProperty, GoToFileReturn);
			if (GoToFileReturn.BorderFrame == 0) return;
			WriteToCache(GoToFileReturn);

			// Rounds the maximum only when JobExecDates is set and ServerUrl is false. A maximum
			// of exactly zero is left alone.
			if (GoToFileReturn.JobExecDates && GoToFileReturn.MaxValueCount != 0 && !ServerUrl)
			{
				double PositiveRange = GoToFileReturn.MaxValueCount - Math.Max(0, GoToFileReturn.Duration);
				double NegativeRange = -GoToFileReturn.Duration + Math.Min(0, GoToFileReturn.MaxValueCount);
				if (GoToFileReturn.MaxValueCount > 0)
				{
					// Adds DefaultHeapId times the positive span as headroom above the
					// non-negative part of the minimum, then rounds up to a step multiple. For
					// example, an inner value of 97.65 with step 10 gives ceiling(9.765) * 10 =
					// 100.
					GoToFileReturn.MaxValueCount = Math.Ceiling((Math.Max(0, GoToFileReturn.Duration) + PositiveRange * DefaultHeapId) / GoToFileReturn.BorderFrame) * GoToFileReturn.BorderFrame;
				}
				else
				{
					// For a maximum at or below zero, the result is floored in step units and
					// negated, so it lands on a non-positive multiple of the step. The next line
					// stops any rounding from pushing it above zero.
					GoToFileReturn.MaxValueCount = Math.Floor((-GoToFileReturn.MaxValueCount - NegativeRange * IsFolded) / GoToFileReturn.BorderFrame) * -GoToFileReturn.BorderFrame;
					if (GoToFileReturn.MaxValueCount > 0) GoToFileReturn.MaxValueCount = 0;
				}
			}

			// Applies the same scheme to the minimum: negative minimums move further down to a
			// step multiple, and positive ones are floored but never go below zero.
			if (GoToFileReturn.Explicit && GoToFileReturn.Duration != 0)
			{
				double PositiveRange = GoToFileReturn.MaxValueCount - Math.Max(0, GoToFileReturn.Duration);
				double NegativeRange = -GoToFileReturn.Duration + Math.Min(0, GoToFileReturn.MaxValueCount);
				if (GoToFileReturn.Duration < 0)
				{
					GoToFileReturn.Duration = Math.Ceiling((-Math.Min(0, GoToFileReturn.MaxValueCount) + NegativeRange * DefaultHeapId) / GoToFileReturn.BorderFrame) * -GoToFileReturn.BorderFrame;
				}
				else
				{
					GoToFileReturn.Duration = Math.Floor((GoToFileReturn.Duration - PositiveRange * IsFolded) / GoToFileReturn.BorderFrame) * GoToFileReturn.BorderFrame;
					if (GoToFileReturn.Duration < 0) GoToFileReturn.Duration = 0;
				}
			}

			// Unless ColumnWidths is set, the other bound pair is capped at 100 and -100, each
			// only under the same flag that gated its rounding above.
			if (!GoToFileReturn.ColumnWidths)
			{
				if (GoToFileReturn.JobExecDates && GoToFileReturn.LastMouseClick > 100) GoToFileReturn.LastMouseClick = 100;
				if (GoToFileReturn.Explicit && GoToFileReturn.NameBytes < -100) GoToFileReturn.NameBytes = -100;
			}

			// An empty or inverted range skips the crossing clamp.
			if (GoToFileReturn.LastMouseClick - GoToFileReturn.NameBytes <= 0) return;
			OnStateChanged(GoToFileReturn);
		}

		/// <summary>
		/// When HandlerType is set, the minor step is one fifth of the major step. For example, a
		/// step of 10 gives 2, and with Opcode set any result below 1 becomes 1.
		/// </summary>
		static private void WriteToCache(UserCast Postfixes)
		{
			if (Postfixes.HandlerType) Postfixes.JobName = Postfixes.BorderFrame / 5;
			if (Postfixes.Opcode && Postfixes.JobName < 1) Postfixes.JobName = 1;
		}

		/// <summary>
		/// When LiveUntil is set, chooses the major step from the data span and then widens it
		/// until one step on screen is at least as tall as a rotated sample label.
		/// </summary>
		static private void AddStatement(MailTarget Normalize, TUIRectangle IsLast, JsonException EndTimeOfDay, double ViewModelPath, UserCast ScriptName)
		{
			if (ScriptName.LiveUntil)
			{
				double PositiveStep = 0;
				double NegativeStep = 0;
				// Each sign gets its own candidate, and the larger one wins. A positive-only range
				// uses 1.1 times the span. A range that also crosses zero uses the positive part
				// times DefaultHeapId. Both go through CanUse.
				if (ScriptName.MaxValueCount > 0)
				{
					if (ScriptName.Duration > 0) PositiveStep = CanUse((ScriptName.MaxValueCount - ScriptName.Duration) * 1.1);
					else PositiveStep = CanUse(ScriptName.MaxValueCount * DefaultHeapId);
				}
				if (ScriptName.Duration < 0)
				{
					if (ScriptName.MaxValueCount < 0) NegativeStep = CanUse((-ScriptName.Duration + ScriptName.MaxValueCount) * 1.1);
					else NegativeStep = CanUse(ScriptName.Duration * DefaultHeapId);
				}

				ScriptName.BorderFrame = Math.Max(NegativeStep, PositiveStep);
				if (ScriptName.BorderFrame > 0 && ScriptName.MaxValueCount - ScriptName.Duration > 0)
				{
					double LayoutCode = ScriptName.NativeColor ? IsLast.Width : IsLast.Height;
					// A zero or negative axis length returns here, before the minimum-of-one rule
					// at the end of the method.
					if (LayoutCode <= 0) return;
					TUIFont textFont = EndTimeOfDay.IsSendBlocked(ScriptName.BeforeStop.Font, ViewModelPath);
					// The sample label height gets a 10% margin and is then multiplied by the
					// rotation factor from AcceptTypedRef (1 to 2.5).
					double LastMaximum = Normalize.SmartFormat(HomeView.CbProlog, textFont, null).Height * 1.1;
					LastMaximum *= AcceptTypedRef(ScriptName);

					// Scale is pixels per value unit. The loop repeats UpdateQuery on the step
					// until one step spans at least LastMaximum pixels.
					double Scale = LayoutCode / (ScriptName.MaxValueCount - ScriptName.Duration);
					while (Scale * ScriptName.BorderFrame < LastMaximum)
					{
						ScriptName.BorderFrame = UpdateQuery(ScriptName.BorderFrame);
					}
				}

				if (ScriptName.Opcode && ScriptName.BorderFrame < 1) ScriptName.BorderFrame = 1;
			}
		}

		/// <summary>
		/// Prepares a category axis. The bounds become 1 to the category count, the step becomes 1,
		/// and category captions come from the first non-pie series on this axis.
		/// </summary>
		static private void SetSummary(TUIRectangle ClassSize, UserCast RetryToolTip, int FriendlyDate, ChartSeries[] HourlyWage, TChartOptions[] CookieName, int[] ReadMode)
		{
			if (RetryToolTip.Explicit) RetryToolTip.NameBytes = 1;
			// ReadMode is indexed by axis number and holds the category count for each axis.
			if (RetryToolTip.JobExecDates) RetryToolTip.LastMouseClick = ReadMode[FriendlyDate];

			if (RetryToolTip.LiveUntil)
			{
				RetryToolTip.BorderFrame = 1;
				if (RetryToolTip.ReceiveQueue != null)
				{
					RetryToolTip.SubTenantName = RetryToolTip.ReceiveQueue.TickFrequency;
				}
			}

			if (RetryToolTip.HandlerType)
			{
				// Uses whatever BorderFrame holds at this point, which is 1 when LiveUntil was set
				// above.
				RetryToolTip.JobName = RetryToolTip.BorderFrame / 2;
			}

			// Only the first series that matches is used: both branches break, even when its
			// category array is null.
			for (int i = 1; i <= HourlyWage.Length; i++)
			{
				int CoinID = HourlyWage[i - 1].ChartOptionsIndex;

				TChartOptions chartOptions = CookieName[CoinID];
				if (chartOptions.ChartType != TChartType.Pie && chartOptions.AxisNumber == FriendlyDate)
				{
					RetryToolTip.LanguageRow
						= FormatInteger(HourlyWage[i - 1].CategoriesValuesArray, out int LoStack, out int Ticks);
					if (RetryToolTip.LanguageRow == null) break;
					RetryToolTip.ShortInlineI = NoEndComment(HourlyWage[i - 1].CategoriesFormatsArray, LoStack, Ticks);
					break;
				}
			}
			OnStateChanged(RetryToolTip);

			int MaxWidth = NamedRegister1(RetryToolTip);
			// The divisor is count - 1 + MaxWidth. For example, 5 categories with MaxWidth 1 on a
			// 500-unit axis give 100 per category, and WorkingSet becomes 50, which is half a
			// category. With MaxWidth 0 the divisor is 4 and WorkingSet is 0.
			if (ReadMode[FriendlyDate] - (1 - MaxWidth) > 0)
			{
				double LayoutCode = (RetryToolTip.NativeColor ? ClassSize.Width : ClassSize.Height) / (ReadMode[FriendlyDate] - (1 - MaxWidth));
				RetryToolTip.WorkingSet = MaxWidth * LayoutCode / 2;
			}

			if (RetryToolTip.Opcode && RetryToolTip.BorderFrame < 1) RetryToolTip.BorderFrame = 1;
		}

		/// <summary>
		/// On null input, returns null with both indices at 0. Otherwise it returns the columns
		/// between the first and last column that hold any non-null cell. For example, 5 columns
		/// whose columns 0 and 4 are all null give indices 1 and 3 and a 3-column copy.
		/// </summary>
		static private object[,] FormatInteger(object[,] Devices, out int SignUpLinkText, out int Endpoints)
		{
			if (Devices == null)
			{
				SignUpLinkText = 0;
				Endpoints = 0;
				return Devices;
			}

			SignUpLinkText = CastTo(Devices);
			Endpoints = GetCurFile(Devices);
			return AsFound(Devices, SignUpLinkText, Endpoints);
		}

		/// <summary>
		/// Returns the column count when every column is empty. This makes the start index greater
		/// than the end index (-1 from GetCurFile), so AsFound then returns the array unchanged.
		/// </summary>
		static private int CastTo(object[,] InLock)
		{
			for (int col = 0; col < InLock.GetLength(1); col++)
			{
				if (!GetStackDepth(InLock, col)) return col;
			}
			return InLock.GetLength(1);
		}

		static private int GetCurFile(object[,] InputDateTime)
		{
			for (int col = InputDateTime.GetLength(1) - 1; col >= 0; col--)
			{
				if (!GetStackDepth(InputDateTime, col)) return col;
			}
			return -1;
		}

		/// <summary>
		/// Returns the input itself when the range is inverted or already covers every column. A
		/// new array is allocated only for a real trim.
		/// </summary>
		static private object[,] AsFound(object[,] DefaultStatus, int UserSetupUrl, int Relevant)
		{
			if (DefaultStatus == null || UserSetupUrl > Relevant) return DefaultStatus;
			if (UserSetupUrl == 0 && Relevant == DefaultStatus.GetLength(1) - 1) return DefaultStatus;

			object[,] Result = new object[DefaultStatus.GetLength(0), Relevant - UserSetupUrl + 1];
			for (int row = 0; row < DefaultStatus.GetLength(0); row++)
			{
				for (int col = UserSetupUrl; col <= Relevant; col++)
				{
					Result[row, col - UserSetupUrl] = DefaultStatus[row, col];
				}
			}
			return Result;
		}

		/// <summary>
		/// Mirrors AsFound for string arrays. The indices come from the object array, so this array
		/// needs at least BrokerID + 1 columns.
		/// </summary>
		static private string[,] NoEndComment(string[,] RequiredText, int RequestTimeout, int BrokerID)
		{
			if (RequiredText == null || RequestTimeout > BrokerID) return RequiredText;
			if (RequestTimeout == 0 && BrokerID == RequiredText.GetLength(1) - 1) return RequiredText;

			string[,] Result = new string[RequiredText.GetLength(0), BrokerID - RequestTimeout + 1];
			for (int row = 0; row < RequiredText.GetLength(0); row++)
			{
				for (int col = RequestTimeout; col <= BrokerID; col++)
				{
					Result[row, col - RequestTimeout] = RequiredText[row, col];
				}
			}
			return Result;
		}

		/// <summary>
		/// True when every row of the column is null. An array with zero rows counts as empty.
		/// </summary>
		static private bool GetStackDepth(object[,] UndoPrimitives, int CloseAll)
		{
			for (int row = 0; row < UndoPrimitives.GetLength(0); row++)
			{
				if (UndoPrimitives[row, CloseAll] != null) return false;
			}
			return true;
		}

		/// <summary>
		/// Returns a multiplier for label spacing based on label rotation. Stacked text uses 1 on
		/// one orientation and 2.5 on the other; otherwise 1 + 1.5·|cos(angle)|, so 0 degrees gives
		/// 2.5 and 90 gives 1.
		/// </summary>
		static private double AcceptTypedRef(UserCast Terminal)
		{
			double Angle = GetMoreMessage.GetReason(VisitSource(Terminal, out _), out bool IsStackedText, false);
			if (IsStackedText)
			{
				if (Terminal.NativeColor) return 1;
				return 2.5;
			}

			// The 90-degree shift swaps the reference direction for the other orientation. With
			// NativeColor false, 0 degrees gives cos(-90°) = 0 and a factor of 1, while 90 degrees
			// gives 2.5.
			if (!Terminal.NativeColor) Angle -= 90;
			return 1 + 1.5 * Math.Abs(Math.Cos(Angle * Math.PI / 180));
		}

		/// <summary>
		/// Lays out a date-style axis. The on-screen step grows until labels fit, the crossing is
		/// recomputed, and the half-unit offset is derived from the bound span plus MaxWidth scaled
		/// units.
		/// </summary>
		private void SetMember(JsonException TypeElements, UserCast SelectedItem, ChartSeries[] CurrentChar, TUIRectangle MetricsLevel)
		{
			if (SelectedItem.LiveUntil)
			{
				SelectedItem.BorderFrame = 1;
				if (SelectedItem.LastMouseClick - SelectedItem.NameBytes > 0)
				{
					double LayoutCode = SelectedItem.NativeColor ? MetricsLevel.Width : MetricsLevel.Height;
					TUIFont textFont = TypeElements.IsSendBlocked(SelectedItem.BeforeStop.Font, EscapeChar);
					double LastMaximum = MockLog.SmartFormat(HomeView.CbProlog, textFont, null).Height * 1.1;

					LastMaximum *= AcceptTypedRef(SelectedItem);

					double Scale = LayoutCode / (SelectedItem.LastMouseClick - SelectedItem.NameBytes);
					Scale *= TBaseObjectRenderer.SearchWraps(SelectedItem.ReqTimedOut);

					// The Scale > 0 test stops the loop from running without end when the span
					// factor from SearchWraps is zero or negative.
					while (Scale > 0 && Scale * SelectedItem.BorderFrame < LastMaximum)
					{
						SelectedItem.BorderFrame = UpdateQuery(SelectedItem.BorderFrame);
					}
				}
			}

			// MacroRecorder is cast to int and reduced by 1 before LayersChanged converts it
			// together with NameBytes, DrainSessions and the 1904 date option. The result is then
			// clamped.
			SelectedItem.MacroRecorder = TBaseObjectRenderer.LayersChanged(SelectedItem.NameBytes, SelectedItem.DrainSessions, (int)SelectedItem.MacroRecorder - 1, Conflict.OptionsDates1904);

			OnStateChanged(SelectedItem);

			if (SelectedItem.LastMouseClick <= SelectedItem.NameBytes)
			{
				SelectedItem.WorkingSet = 0;
				return;
			}
			int MaxWidth = NamedRegister1(SelectedItem);

			double AxisLength = SelectedItem.NativeColor ? MetricsLevel.Width : MetricsLevel.Height;
			double MinorUnitLabels = MaxWidth * TBaseObjectRenderer.SearchWraps(SelectedItem.DrainSessions);
			// For example, an axis length of 300, a span of 10, MaxWidth 1 and a factor of 2 give
			// 2 extra units. UnitWidth is then 300 / 12 = 25 and WorkingSet is 25.
			double UnitWidth = AxisLength / (SelectedItem.LastMouseClick - SelectedItem.NameBytes + MinorUnitLabels);

			SelectedItem.WorkingSet = UnitWidth * MinorUnitLabels / 2;
		}

		/// <summary>
		/// When Startsym is set, the crossing moves to the maximum. It is then clamped into
		/// [NameBytes, LastMouseClick]. If the bounds are inverted, the last check wins and the
		/// crossing equals NameBytes.
		/// </summary>
		static private void OnStateChanged(UserCast FlipHorizontal)
		{
			if (FlipHorizontal.Startsym) FlipHorizontal.MacroRecorder = FlipHorizontal.LastMouseClick;
			if (FlipHorizontal.MacroRecorder > FlipHorizontal.LastMouseClick) FlipHorizontal.MacroRecorder = FlipHorizontal.LastMouseClick;
			if (FlipHorizontal.MacroRecorder < FlipHorizontal.NameBytes) FlipHorizontal.MacroRecorder = FlipHorizontal.NameBytes;
		}

		/// <summary>
		/// Converts the plot rectangle into bar geometry and outputs the value-axis length, the
		/// category-axis length, the category width, the bar width and the first bar offset.
		/// Returns false, with the last two zeroed, when the gap and overlap leave no positive
		/// width.
		/// </summary>
		static private bool GetUsing(TUIRectangle FetchResponse, TBarChartOptions IoTHubDeviceId, bool TestStreamName, int CompletionTime, int IsEditing, int ShellVersion, out double IsUnsafe, out double ServerCount, out double ContextKey, out double IntoKeyword, out double Probability)
		{
			ServerCount = TestStreamName ? FetchResponse.Height : FetchResponse.Width;
			IsUnsafe = TestStreamName ? FetchResponse.Width : FetchResponse.Height;
			// Math.Max keeps the divisor at least 1, so a single category on a crossing-between
			// axis still divides safely.
			ContextKey = ServerCount / Math.Max(1, CompletionTime - (1 - ShellVersion));

			// Expresses a category in bar widths: the gap fraction plus each series' bar scaled by
			// (1 + overlap), minus one overlap. For example, a gap of 150, 2 series and overlap 0
			// give 3.5. A category width of 100 then gives bars of about 28.57 and a first offset
			// of about 21.4.
			double TotalWidth = IoTHubDeviceId.CategoriesGap / 100.0 + IsEditing * (1 + IoTHubDeviceId.BarOverlap / 100.0) - IoTHubDeviceId.BarOverlap / 100.0;
			if (TotalWidth <= 0)
			{
				IntoKeyword = 0;
				Probability = 0;
				return false;
			}

			IntoKeyword = ContextKey / TotalWidth;
			Probability = IntoKeyword * IoTHubDeviceId.CategoriesGap / 100.0 / 2;

			// With ShellVersion 0 the categories sit on the tick marks, so bars are shifted back
			// by half a category.
			if (ShellVersion == 0) Probability -= ContextKey / 2;
			return true;
		}

		/// <summary>
		/// Places a data label relative to its bar rectangle. Pathname means horizontal bars and
		/// ShowVersion means a negative value. Positions the switch does not handle fall through to
		/// the outside-end placement at the bottom.
		/// </summary>
		static private void AttachTokens(ReadProcessor PopReceipt, TUIRectangle HasOutput, TUIRectangle CanWrite, TUIRectangle NotBetween, TUIRectangle MessageBuilder, bool Pathname, bool Binding, bool ShowVersion)
		{
			TDataLabelPosition LabelPosition = PopReceipt.VirtualMethod.LabelOptions.Position;

			// Stacked bars have no outside end of their own, so the automatic position resolves to
			// the bar centre.
			if (LabelPosition == TDataLabelPosition.Automatic & Binding) LabelPosition = TDataLabelPosition.Center;

			switch (LabelPosition)
			{
				// Starts from the outside-end anchor and then lets ConfigB.SetAnchor reposition
				// the label against the plot rectangles. Negative values flip the direction along
				// the value axis.
				case TDataLabelPosition.Any:

					EndInvoke(PopReceipt, Pathname, HasOutput, ShowVersion, Binding);

					double DirX = 1; double DirY = 1;
					if (ShowVersion)
					{
						if (!Pathname) DirY = -DirY; else DirX = -DirX;
					}

					PopReceipt.UnsafeScope = ConfigB.SetAnchor(CanWrite, NotBetween, MessageBuilder, CreateMany(PopReceipt.UnsafeScope.SummaryTypes), PopReceipt.VirtualMethod, DirX, DirY, Pathname);
					return;

				case TDataLabelPosition.Center:

					FormatDocument(PopReceipt, HasOutput);
					return;

				// The anchor sits 2.5 units inside the bar's value end: the left or bottom end for
				// negative values, and the right or top end otherwise.
				case TDataLabelPosition.Inside:
					if (Pathname)
					{
						double LabelX = ShowVersion ? HasOutput.Left + 2.5 : HasOutput.Right - 2.5;
						PopReceipt.UnsafeScope = new CodeAction(new TUIRectangle(LabelX, (HasOutput.Top + HasOutput.Bottom) / 2, 0, 0));
						PopReceipt.EndColumnKey = ShowVersion ? Customer.Left : Customer.Right;
						PopReceipt.Lifetime = UpdateHelper.Isinst;
						return;
					}
					else
					{
						double LabelY = ShowVersion ? HasOutput.Bottom - 2.5 : HasOutput.Top + 2.5;
						PopReceipt.UnsafeScope = new CodeAction(new TUIRectangle((HasOutput.Left + HasOutput.Right) / 2, LabelY, 0, 0));
						PopReceipt.EndColumnKey = Customer.Persist;
						PopReceipt.Lifetime = ShowVersion ? UpdateHelper.Bottom : UpdateHelper.Top;
						return;
					}

				// The anchor sits 2.5 units inside the end next to the axis, which is the opposite
				// of the inside case.
				case TDataLabelPosition.Axis:
					if (Pathname)
					{
						double LabelX = !ShowVersion ? HasOutput.Left + 2.5 : HasOutput.Right - 2.5;
						PopReceipt.UnsafeScope = new CodeAction(new TUIRectangle(LabelX, (HasOutput.Top + HasOutput.Bottom) / 2, 0, 0));
						PopReceipt.EndColumnKey = ShowVersion ? Customer.Right : Customer.Left;
						PopReceipt.Lifetime = UpdateHelper.Isinst;
						return;
					}
					else
					{
						double LabelY = ShowVersion ? HasOutput.Top + 2.5 : HasOutput.Bottom - 2.5;
						PopReceipt.UnsafeScope = new CodeAction(new TUIRectangle((HasOutput.Left + HasOutput.Right) / 2, LabelY, 0, 0));
						PopReceipt.EndColumnKey = Customer.Persist;
						PopReceipt.Lifetime = ShowVersion ? UpdateHelper.Top : UpdateHelper.Bottom;
						return;
					}
			}

			EndInvoke(PopReceipt, Pathname, HasOutput, ShowVersion, Binding);
		}

		/// <summary>
		/// A zero-size rectangle at the bar's centre serves as the label anchor point.
		/// </summary>
		static private void FormatDocument(ReadProcessor SliceOffset, TUIRectangle MaxQueueSize)
		{
			SliceOffset.UnsafeScope = new CodeAction(new TUIRectangle((MaxQueueSize.Left + MaxQueueSize.Right) / 2, (MaxQueueSize.Top + MaxQueueSize.Bottom) / 2, 0, 0));
			SliceOffset.EndColumnKey = Customer.Persist;
			SliceOffset.Lifetime = UpdateHelper.Isinst;
		}

		static private TPointF CreateMany(TUIRectangle RecoveryResult)
		{
			return new TPointF(RecoveryResult.Left, RecoveryResult.Top);
		}

		/// <summary>
		/// Outside-end placement, 2.5 units past the value end of the bar. Stacked charts always
		/// use the centre instead.
		/// </summary>
		static private void EndInvoke(ReadProcessor ServiceCtor, bool Selectors, TUIRectangle Values6, bool IsNegative, bool ChannelType)
		{
			if (ChannelType)
			{
				FormatDocument(ServiceCtor, Values6);
				return;
			}
			if (Selectors)
			{
				double LabelX = IsNegative ? Values6.Left - 2.5 : Values6.Right + 2.5;
				ServiceCtor.UnsafeScope = new CodeAction(new TUIRectangle(LabelX, (Values6.Top + Values6.Bottom) / 2, 0, 0));
				ServiceCtor.EndColumnKey = IsNegative ? Customer.Right : Customer.Left;
				ServiceCtor.Lifetime = UpdateHelper.Isinst;
				return;
			}

			double LabelY = IsNegative ? Values6.Bottom + 2.5 : Values6.Top - 2.5;
			ServiceCtor.UnsafeScope = new CodeAction(new TUIRectangle((Values6.Left + Values6.Right) / 2, LabelY, 0, 0));
			ServiceCtor.EndColumnKey = Customer.Persist;
			ServiceCtor.Lifetime = IsNegative ? UpdateHelper.Top : UpdateHelper.Bottom;
		}

		/// <summary>
		/// Draws every data point of one series as a bar, stacking it onto earlier series through
		/// the offset arrays. It then places labels, series lines and error-bar anchors. It needs
		/// the axis fields already set by the routines above.
		/// </summary>
		private void GetAttribute(ExcelChart Scopes, ChartSeries CardText, int Footer, int IsEmptyChanged, TraceModule IsLaunchingNew, TUIRectangle ListDatabases, TUIRectangle Postal, TBarChartOptions NewIntent, UserCast Throttle, UserCast TheTextBox, int LockTime, double[] FastDecode, double[] SomeString, LiHSimulation CodeString, TUIRectangle[] EventTypes, int CollectionType)
		{
			if (LockTime <= 0) return;

			if (CardText == null || CardText.DataValues == null) return;

			int Index = NamedRegister1(Throttle);
			// Index tells GetUsing whether categories sit between tick marks. A geometry failure
			// draws nothing.
			if (!GetUsing(Postal, NewIntent, TheTextBox.NativeColor, LockTime, IsEmptyChanged, Index, out double ValueAxisLength, out _, out double CategoryWidth, out double BarWidth, out double FirstOffset)) return;

			double yCat = FirstOffset;
			// Footer is this series' position within the category, so each series shifts by one
			// bar width plus overlap.
			double SeriesOffset = Footer * BarWidth * (1 + NewIntent.BarOverlap / 100.0);

			TPointF? lastPoint = null;
			TPointF[] plusErrorPos = null;
			int[] ErrorIndexes = null;
			// An entry of -1 in ErrorIndexes marks a point whose bar was not drawn, so no error
			// bar is placed for it.
			if (CardText.VerticalErrorBars != null && CardText.VerticalErrorBars.ValuesPlus != null)
			{
				plusErrorPos = new TPointF[CardText.DataValues.Length];
				ErrorIndexes = new int[plusErrorPos.Length];
				for (int k = 0; k < ErrorIndexes.Length; k++) ErrorIndexes[k] = -1;
			}

			bool[] liesOutside = plusErrorPos == null ? null : new bool[plusErrorPos.Length];
			// No point starts as outside the plot; a point is marked when its bar is not drawn.
			if (liesOutside != null) for (int k = 0; k < liesOutside.Length; k++) liesOutside[k] = false;

			// Non-stacked bars grow from the axis crossing when it is nonzero. With Opcode set,
			// the base is raised to the axis minimum, and stacked bars use double.Epsilon so that
			// TransformBlock receives a positive value.
			double BaseTransformed = 0;
			if (!NewIntent.IsStacked() && TheTextBox.MacroRecorder != 0)
				BaseTransformed = TheTextBox.MacroRecorder;
			double BaseValue = BaseTransformed;
			if (TheTextBox.Opcode)
			{
				if (!NewIntent.IsStacked() && BaseTransformed < TheTextBox.NameBytes) BaseValue = TheTextBox.NameBytes;
				if (NewIntent.IsStacked()) BaseValue = double.Epsilon;

				BaseTransformed = TheTextBox.TransformBlock(BaseValue);
			}

			// A non-finite base gives no usable bar geometry, so the whole series is skipped.
			if (double.IsNaN(BaseTransformed) || double.IsInfinity(BaseTransformed)) return;

			for (int i = 0; i < CardText.DataValues.Length; i++)
			{
				double Delta = 0;
				double epsilon = BaseValue;
				// Reads as null || (Announce && stacked). Cells counted as empty either drop to
				// zero height (PlotEmptyCells.Zero) or are passed to ReadNode with the outside
				// flags. Non-double values fall through with Delta 0, which gives a zero-length
				// bar.
				if (CardText.DataValues[i] == null || Announce(CardText.DataValues[i]) && NewIntent.IsStacked())
				{
					if (Scopes.PlotEmptyCells == TPlotEmptyCells.Zero)
					{
						Delta = -BaseTransformed;
						epsilon = 0;
					}
					else liesOutside = ReadNode(CardText, liesOutside, i);
				}
				else if (CardText.DataValues[i] is double)
				{
					epsilon = Convert.ToDouble(CardText.DataValues[i], CultureInfo.CurrentCulture);
					double TransformedValue = TheTextBox.TransformBlock(epsilon);
					// A value the transform cannot map is sent to ReadNode and collapses to the
					// base.
					if (double.IsNaN(TransformedValue) || double.IsInfinity(TransformedValue))
					{
						liesOutside = ReadNode(CardText, liesOutside, i);
						epsilon = BaseValue; TransformedValue = BaseTransformed;
					}

					Delta = TransformedValue - BaseTransformed;
				}

				bool IsNegative = epsilon < BaseValue;
				// Positive and negative values accumulate in separate offset arrays, so negative
				// stacks grow downward on their own.
				double[] Offsets = IsNegative ? SomeString : FastDecode;
				double Offset = Offsets == null ? 0 : Offsets[i];

				double BarStart;
				double BarEnd;
				// BarStart and BarEnd are pixel distances from the maximum end of the axis. For
				// example, with bounds 0 to 100 on a 200-pixel axis, base 0 and value 40, BarStart
				// is 200 and BarEnd is 120: the bar is 80 pixels long.
				if (TheTextBox.Opcode)
				{
					BarStart = (TheTextBox.MaxValueCount - TheTextBox.TransformBlock(Offset + BaseValue)) * ValueAxisLength / (TheTextBox.MaxValueCount - TheTextBox.Duration);
					BarEnd = (TheTextBox.MaxValueCount - TheTextBox.TransformBlock(Offset + epsilon)) * ValueAxisLength / (TheTextBox.MaxValueCount - TheTextBox.Duration);
				}
				else
				{
					BarStart = (TheTextBox.MaxValueCount - BaseTransformed) * ValueAxisLength / (TheTextBox.MaxValueCount - TheTextBox.Duration) - Offset;
					BarEnd = (TheTextBox.MaxValueCount - Delta - BaseTransformed) * ValueAxisLength / (TheTextBox.MaxValueCount - TheTextBox.Duration) - Offset;
				}

				TPointF LineOut;
				TPointF LineIn;
				// LineOut and LineIn are the two corners of the bar's value end. The series line
				// joins the previous bar's LineOut to this bar's LineIn.
				if (TheTextBox.NativeColor)
				{
					LineOut = new TPointF(Postal.Right - BarEnd, Postal.Bottom - (yCat + SeriesOffset + BarWidth));
					LineIn = new TPointF(LineOut.X, LineOut.Y + BarWidth);
				}
				else
				{
					LineOut = new TPointF(Postal.Left + yCat + SeriesOffset + BarWidth, Postal.Top + BarEnd);
					LineIn = new TPointF(Postal.Left + yCat + SeriesOffset, LineOut.Y);
				}

				// Negative bars give BarEnd > BarStart, and the swap keeps the rectangle size
				// non-negative.
				if (BarStart < BarEnd)
				{
					double temp = BarStart;
					BarStart = BarEnd;
					BarEnd = temp;
				}

				TUIRectangle BarRect;
				if (TheTextBox.NativeColor) BarRect = new TUIRectangle(Postal.Right - BarStart, Postal.Bottom - (yCat + SeriesOffset + BarWidth), BarStart - BarEnd, BarWidth);
				else BarRect = new TUIRectangle(Postal.Left + yCat + SeriesOffset, Postal.Top + BarEnd, BarWidth, BarStart - BarEnd);

				TUIRectangle LabelRect = EnumMemberRefs(TheTextBox.NativeColor, ref Postal, BarRect, !IsNegative);

				// Widens the per-category label bounds only for points not flagged as outside.
				if (!CreateTagCache(liesOutside, i)) ObjectParse(NewIntent, LabelRect, EventTypes, i);

				// CodeString[i] is the point's own label, and index -1 holds the series default.
				// Deleted labels and points flagged as outside get no label.
				if (CodeString != null)
				{
					ReadProcessor trOne = CodeString[i];
					bool HasOwnLabel = trOne != null;
					if (!HasOwnLabel) trOne = CodeString[-1];
					if (trOne != null && !trOne.VirtualMethod.LabelOptions.Deleted && !CreateTagCache(liesOutside, i))
					{
						SaveLayouts(CodeString, trOne, out bool LabelFlag, out ChartLineOptions LineOptions);
						if (HasOwnLabel)
						{
							AttachTokens(trOne, LabelRect, IsLaunchingNew.Minimum, ListDatabases, Postal, TheTextBox.NativeColor, NewIntent.IsStacked(), IsNegative);
							trOne.StaticField = Throttle;
							trOne.Remove = TheTextBox;
							trOne.PtMinTrackSize = LabelFlag;
							trOne.InternalIpJson = LineOptions;
							trOne.FakeDnsIpsJson = GetMonitorInfo(LineOut, LineIn);
							UnwrapPing(NewIntent, trOne, LabelRect, CollectionType);
						}
						else
						{
							// A point without its own label gets a copy built from the default's
							// options, stored back at index i.
							ReadProcessor NewLabel = new ReadProcessor(TUIRectangle.Empty, trOne.VirtualMethod, 0, LabelFlag, LineOptions);
							AttachTokens(NewLabel, LabelRect, IsLaunchingNew.Minimum, ListDatabases, Postal, TheTextBox.NativeColor, NewIntent.IsStacked(), IsNegative);
							CodeString.GetMethodSpec(i, NewLabel);
							NewLabel.StaticField = Throttle;
							NewLabel.Remove = TheTextBox;
							NewLabel.FakeDnsIpsJson = GetMonitorInfo(LineOut, LineIn);
							UnwrapPing(NewIntent, NewLabel, LabelRect, CollectionType);
						}
					}
				}

				bool InvertIfNegative = GetPrecedence(CardText.Options[-1], CardText.Options[i], IsNegative);
				MixinsFixture Formats = ReduceFunc.MergeTo(NewIntent, i, CardText);

				using (TUIBrush BarBrush = AddOrReplace(IsLaunchingNew.GoodXri, Conflict, BarRect, NewIntent, NewIntent.SeriesOptions, Formats.SelectForLock, Formats.AudioGreeting, Formats.Declare, ExplicitRole, Formats.Editing, InvertIfNegative))
				{
					using (TUIPen SeriesPen = BoolBasic(NewIntent, NewIntent.SeriesOptions, Formats.SelectForLock, Formats.AudioGreeting, Formats.Declare, true, Formats.Editing))
					{
						TUIPen BarPen = SeriesPen;
						// An inverted negative bar with no series pen gets a thin black outline
						// when CreateWikiPage is true for the brush. The finally block disposes
						// only this extra pen.
						if (InvertIfNegative && SeriesPen == null && CreateWikiPage(BarBrush)) BarPen = TUIPen.Create(Colors.Black, 0.75 * EscapeChar);
						try
						{
							// A rectangle rejected by AddDocument is not drawn and is flagged as
							// outside.
							if (AddDocument(BarRect))
							{
								if (liesOutside != null) liesOutside[i] = true;
							}
							else
							{
								IsLaunchingNew.ToSnakeCase(TheTextBox, Throttle, BarPen, BarBrush, BarRect.X, BarRect.Y, BarRect.Width, BarRect.Height);
								if (plusErrorPos != null)
								{
									// The error-bar anchor is the bar's outer edge middle. A
									// zero-length bar is flagged as outside for the error bars.
									ErrorIndexes[i] = i;
									if (TheTextBox.NativeColor) plusErrorPos[i] = new TPointF(BarRect.Right, BarRect.Y + BarRect.Height / 2);
									else plusErrorPos[i] = new TPointF(BarRect.X + BarRect.Width / 2, BarRect.Y);
									if (liesOutside != null)
									{
										if (TheTextBox.NativeColor) liesOutside[i] = BarRect.Width == 0;
										else liesOutside[i] = BarRect.Height == 0;
									}
								}
							}
						}
						finally
						{
							if (!ReferenceEquals(BarPen, SeriesPen) && BarPen != null) BarPen.Dispose();
						}
					}

					// Series lines are drawn only for stacked charts, from the last bar that was
					// not outside. Hidden points are skipped rather than breaking the line.
					if (NewIntent != null && NewIntent.SeriesLines != null && lastPoint.HasValue && NewIntent.IsStacked() && !CreateTagCache(liesOutside, i)) DeleteWorkItem(IsLaunchingNew, lastPoint.Value, LineIn, NewIntent.SeriesLines, Throttle, TheTextBox);

					if (!CreateTagCache(liesOutside, i)) lastPoint = LineOut;
					// Continuing the example, after the 80-pixel bar the positive offset is 80. A
					// next value of 30 then gives BarStart 120 and BarEnd 60, so it sits directly
					// on top. With Opcode set, the offset accumulates in value units instead.
					if (Offsets != null)
					{
						if (TheTextBox.Opcode) Offsets[i] += epsilon - BaseValue;
						else if (IsNegative) Offsets[i] -= BarStart - BarEnd;
						else Offsets[i] += BarStart - BarEnd;
					}
					yCat += CategoryWidth;
				}
			}

			// The error-bar routine takes the axes and bar sets in swapped order for horizontal
			// bars.
			if (plusErrorPos != null)
			{
				if (TheTextBox.NativeColor)
				{
					GetMsgTypeId(Postal, TheTextBox, Throttle, IsLaunchingNew, plusErrorPos, liesOutside, CardText.VerticalErrorBars, CardText.HorizontalErrorBars, ErrorIndexes);
				}
				else
				{
					GetMsgTypeId(Postal, Throttle, TheTextBox, IsLaunchingNew, plusErrorPos, liesOutside, CardText.HorizontalErrorBars, CardText.VerticalErrorBars, ErrorIndexes);
				}
			}
		}

		/// <summary>
		/// Stores the label's bar rectangle, the stacked flag and CollectionType on the label.
		/// </summary>
		static private void UnwrapPing(TBarChartOptions ShowRoot, ReadProcessor ColorOutHigh, TUIRectangle TotalTime, int HandlerStart)
		{
			ColorOutHigh.DockBarLeft = TotalTime;
			ColorOutHigh.IoDispatcher = ShowRoot.IsStacked();
			ColorOutHigh.LabelInputHist = HandlerStart;
		}

		/// <summary>
		/// Keeps a bounding box per category for stacked labels, with TUIRectangle.Empty meaning
		/// unset. The stored Width and Height fields hold the right and bottom edges, not sizes,
		/// and the comparisons follow that layout.
		/// </summary>
		static private void ObjectParse(TBarChartOptions OperatorName, TUIRectangle Manufacture, TUIRectangle[] PocoProperty, int Output)
		{
			if (OperatorName.IsStacked() && Output >= 0 && Output < PocoProperty.Length)
			{
				if (PocoProperty[Output] == TUIRectangle.Empty)
				{
					PocoProperty[Output] = new TUIRectangle(Manufacture.X, Manufacture.Y, Manufacture.Right, Manufacture.Bottom);
					return;
				}

				if (Manufacture.Left < PocoProperty[Output].Left) PocoProperty[Output].X = Manufacture.X;
				if (Manufacture.Right > PocoProperty[Output].Width) PocoProperty[Output].Width = Manufacture.Right;
				if (Manufacture.Top < PocoProperty[Output].Top) PocoProperty[Output].Y = Manufacture.Y;
				if (Manufacture.Bottom > PocoProperty[Output].Height) PocoProperty[Output].Height = Manufacture.Bottom;
			}
		}

		/// <summary>
		/// Midpoint of the bar's value-end edge, stored on the label.
		/// </summary>
		private TPointF GetMonitorInfo(TPointF Assistant, TPointF ExternAlias)
		{
			return new TPointF((Assistant.X + ExternAlias.X) / 2, (Assistant.Y + ExternAlias.Y) / 2);
		}
	}
}
