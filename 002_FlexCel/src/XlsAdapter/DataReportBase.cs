/*
 * Base chart series that keeps error bars (Drvdcls, zero to two EmptyList entries) and an optional
 * trendline node (SentAsyncs) next to the data handled by Scanline. ChildSelector fills Drvdcls
 * from public TChartErrorBars objects, and SendBundle turns them back into horizontal and vertical
 * error bars on a ChartSeries. Private mapping pairs carry bar type, error type and direction
 * between the two enum sets. The remaining overrides call the base first and then pass the same
 * call to each error bar and to the trendline label's Alterations, so both move along with the
 * rest of the series.
 */
using FlexCel.Core;

#nullable disable

namespace FlexCel.XlsAdapter
{
	internal abstract class DataReportBase : Scanline
	{
        /// <summary>
        /// Null means the series has no error bars. When it is set, it holds one or two entries, in
        /// the order ChildSelector fills them.
        /// </summary>
        internal EmptyList[] Drvdcls;

        internal FakeOutputNode SentAsyncs;

        /// <summary>
        /// Deep copy: each error bar is copied through MoveNext and the trendline through
        /// CreateMessage, so the target shares no mutable child with this instance.
        /// </summary>
        public override void BeginMethod(AbsFixture ParentFolder)
		{
			base.BeginMethod(ParentFolder);
			if (this.Drvdcls != null)
			{
				((DataReportBase) ParentFolder).Drvdcls = new EmptyList[this.Drvdcls.Length];
				// Null slots stay null in the new array, which keeps the positions lined up with
				// the source.
				for (int i = 0; i < this.Drvdcls.Length; i++)
				{
					if (this.Drvdcls[i] != null)
					{
						((DataReportBase) ParentFolder).Drvdcls[i] = this.Drvdcls[i].MoveNext();
					}
				}
			}

			if (this.SentAsyncs != null)
			{
				((DataReportBase) ParentFolder).SentAsyncs = this.SentAsyncs.CreateMessage();
			}
		}

        /// <summary>
        /// Error bars are written only after the base has filled the series. An entry with
        /// DropPlace.MaxCacheSize goes to HorizontalErrorBars and every other entry goes to
        /// VerticalErrorBars, so if two entries have the same direction, the later one replaces the
        /// earlier.
        /// </summary>
        protected override void SendBundle(ChartSeries TimeRangeType, ExcelFile OnDeserialized, int Desription, MasterWithList SpecialFolders, ProductsModule ItemId)
		{
			base.SendBundle(TimeRangeType, OnDeserialized, Desription, SpecialFolders, ItemId);
			if (this.Drvdcls == null || this.Drvdcls.Length == 0)
			{
				return;
			}

			foreach (EmptyList err in this.Drvdcls)
			{
				if (err == null)
				{
					continue;
				}

				// The border is cloned into a new ChartLineOptions, so the output series and the
				// stored entry do not share the line object. With no TheOutput or ShapeBorder, the
				// line options are null.
				ChartLineOptions lineOptions = err.TheOutput == null || err.TheOutput.ShapeBorder == null ? null : new ChartLineOptions(err.TheOutput.ShapeBorder.Clone());
				if (err.Emit2Data == DropPlace.MaxCacheSize)
				{
					TimeRangeType.HorizontalErrorBars = new TChartErrorBars(TChartErrorBarDirection.Horizontal, this.StringEscaping(err.LuisToDo), this.GetOrientation(err.SingletonLock), !err.UInteger, err.EmptyBuffer, lineOptions, this.CommandRan3(err.ImageWidth, SpecialFolders, ItemId), this.AddWhitespace(err.ImageWidth, OnDeserialized, Desription), this.CommandRan3(err.LetKeywordRole, SpecialFolders, ItemId), this.AddWhitespace(err.LetKeywordRole, OnDeserialized, Desription));
				}
				else
				{
					TimeRangeType.VerticalErrorBars = new TChartErrorBars(TChartErrorBarDirection.Vertical, this.StringEscaping(err.LuisToDo), this.GetOrientation(err.SingletonLock), !err.UInteger, err.EmptyBuffer, lineOptions, this.CommandRan3(err.ImageWidth, SpecialFolders, ItemId), this.AddWhitespace(err.ImageWidth, OnDeserialized, Desription), this.CommandRan3(err.LetKeywordRole, SpecialFolders, ItemId), this.AddWhitespace(err.LetKeywordRole, OnDeserialized, Desription));
				}
			}
		}

        /// <summary>
        /// Drvdcls is cleared first, so both inputs being null leaves the series with no error
        /// bars. Example: IsAssembly null and IgnoreAreaUrl set gives errBarsCount 1, and slot 0
        /// holds the converted IgnoreAreaUrl.
        /// </summary>
        protected override void ChildSelector(ExcelFile IsIterator, int IsBuiltIn, TChartErrorBars IsAssembly, TChartErrorBars IgnoreAreaUrl)
		{
			base.ChildSelector(IsIterator, IsBuiltIn, IsAssembly, IgnoreAreaUrl);
			this.Drvdcls = null;
			int errBarsCount;
			if (IsAssembly == null)
			{
				if (IgnoreAreaUrl == null)
				{
					return;
				}

				errBarsCount = 1;
			}
			else if (IgnoreAreaUrl == null)
			{
				errBarsCount = 1;
			}
			else
			{
				errBarsCount = 2;
			}

			this.Drvdcls = new EmptyList[errBarsCount];
			int count = 0;
			// count tracks the next free slot, so the second input lands in slot 0 whenever the
			// first input is missing.
			if (IsAssembly != null)
			{
				this.Drvdcls[count] = this.TestEnumFlags(IsIterator, IsBuiltIn, IsAssembly);
				count++;
			}

			if (IgnoreAreaUrl != null)
			{
				this.Drvdcls[count] = this.TestEnumFlags(IsIterator, IsBuiltIn, IgnoreAreaUrl);
				count++;
			}
		}

        /// <summary>
        /// Turns one TChartErrorBars into the stored form. IsTShaped is kept inverted in UInteger,
        /// and SendBundle inverts it again, so the value comes back unchanged.
        /// </summary>
        private EmptyList TestEnumFlags(ExcelFile CanSplit, int FireTimestamp, TChartErrorBars GREETING)
		{
			EmptyList errBa = new EmptyList();
			errBa.Emit2Data = this.GetData(GREETING.Direction);
			errBa.LuisToDo = this.EvalException(GREETING.BarType);
			errBa.SingletonLock = this.AddTypeDefs(GREETING.ErrorType);
			errBa.UInteger = !GREETING.IsTShaped;
			errBa.EmptyBuffer = GREETING.NumValue;
			if (GREETING.LineOptions != null && GREETING.LineOptions.Line != null)
			{
				// The next line dereferences TheOutput, so this by-ref call has to leave an
				// instance in it.
				TestKeepTemp(ref errBa.TheOutput);
				errBa.TheOutput.ShapeBorder = GREETING.LineOptions.Line.Clone();
			}

			// ImageWidth holds the plus-side custom values and LetKeywordRole the minus side.
			// SendBundle reads them in the same order.
			errBa.ImageWidth = this.DependsOnIis(CanSplit, FireTimestamp, GREETING.CustomDefPlus, GREETING.CustomValuesPlus);
			errBa.LetKeywordRole = this.DependsOnIis(CanSplit, FireTimestamp, GREETING.CustomDefMinus, GREETING.CustomValuesMinus);
			return errBa;
		}

        private AssignableExpr DependsOnIis(ExcelFile SizeLimit, int XmlEncode, string DirectDelegate, object[] InsertionTime)
		{
			// Only a missing formula together with a missing values array yields null. An empty
			// array still goes on to SkipWhiteSpace.
			if (string.IsNullOrEmpty(DirectDelegate) && InsertionTime == null)
			{
				return null;
			}

			return SkipWhiteSpace(SizeLimit, XmlEncode, DirectDelegate, InsertionTime, null);
		}

        /// <summary>
        /// Custom and None both map to Excluded, so on the way back GetOrientation turns None into
        /// Custom.
        /// </summary>
        private ForStatement AddTypeDefs(TChartErrorBarErrorType SeatName)
		{
			switch (SeatName)
			{
				case TChartErrorBarErrorType.Percentage:
					return ForStatement.EnvVar1Key;
				case TChartErrorBarErrorType.FixedValue:
					return ForStatement.InstanceExpr;
				case TChartErrorBarErrorType.StdDev:
					return ForStatement.QueryTimeout;
				case TChartErrorBarErrorType.Custom:
					return ForStatement.Excluded;
				case TChartErrorBarErrorType.StdErr:
					return ForStatement.FlagOverride;
				case TChartErrorBarErrorType.None:
				default:
					return ForStatement.Excluded;
			}
		}

        /// <summary>
        /// None, Both and any unknown value all map to SchemaName, which StringEscaping turns back
        /// into Both. A None bar type therefore comes back as Both.
        /// </summary>
        private UpdateFlags EvalException(TChartErrorBarBarType OptionName)
		{
			switch (OptionName)
			{
				case TChartErrorBarBarType.None:
					return UpdateFlags.SchemaName;
				case TChartErrorBarBarType.Both:
					return UpdateFlags.SchemaName;
				case TChartErrorBarBarType.Plus:
					return UpdateFlags.CreditedAmount;
				case TChartErrorBarBarType.Minus:
					return UpdateFlags.Event4;
				default:
					return UpdateFlags.SchemaName;
			}
		}

        private DropPlace GetData(TChartErrorBarDirection EncodeMessage)
		{
			// Only Horizontal is kept apart. Every other direction is stored as TimerThread and
			// written back as vertical.
			if (EncodeMessage == TChartErrorBarDirection.Horizontal)
			{
				return DropPlace.MaxCacheSize;
			}

			return DropPlace.TimerThread;
		}

        private string CommandRan3(AssignableExpr Firstname, MasterWithList Antonym, ProductsModule MainWindowBusy)
		{
			// Null means there is no formula reference for that side. Otherwise the formula is
			// rebuilt from Tablename.Anchor through AddReference.
			if (Firstname == null || Firstname.Tablename == null)
			{
				return null;
			}

			return this.AddReference(Firstname.Tablename.Anchor, Antonym, MainWindowBusy);
		}

        private object[] AddWhitespace(AssignableExpr FieldsToSend, ExcelFile NewListName, int SetType)
		{
			if (FieldsToSend == null)
			{
				return null;
			}

			string[] stringFormats;
			bool reverse;
			bool restrictMultiBytes = false;
			// The out values stringFormats and reverse are not used here. Only the returned object
			// array is passed on to TChartErrorBars.
			return AssignTest(FieldsToSend, NewListName, SetType, false, out stringFormats, ref restrictMultiBytes, true, out reverse);
		}

        private TChartErrorBarBarType StringEscaping(UpdateFlags ConsumerSecret)
		{
			switch (ConsumerSecret)
			{
				case UpdateFlags.SchemaName:
					return TChartErrorBarBarType.Both;
				case UpdateFlags.Event4:
					return TChartErrorBarBarType.Minus;
				case UpdateFlags.CreditedAmount:
					return TChartErrorBarBarType.Plus;
				default:
					return TChartErrorBarBarType.None;
			}
		}

        private TChartErrorBarErrorType GetOrientation(ForStatement RegisterText)
		{
			switch (RegisterText)
			{
				case ForStatement.Excluded:
					return TChartErrorBarErrorType.Custom;
				case ForStatement.InstanceExpr:
					return TChartErrorBarErrorType.FixedValue;
				case ForStatement.EnvVar1Key:
					return TChartErrorBarErrorType.Percentage;
				case ForStatement.QueryTimeout:
					return TChartErrorBarErrorType.StdDev;
				case ForStatement.FlagOverride:
					return TChartErrorBarErrorType.StdErr;
				default:
					return TChartErrorBarErrorType.None;
			}
		}

        /// <summary>
        /// Runs the base first, then each non-null error bar, then the trendline label's
        /// Alterations, but only when every link of that chain is non-null. The five methods after
        /// this one follow the same order.
        /// </summary>
        internal override void DeleteProject(TXlsCellRange ResponseNonce, int IsLcid, int IsRetargetable, MvxImageCache IndentLengths)
		{
			base.DeleteProject(ResponseNonce, IsLcid, IsRetargetable, IndentLengths);
			if (this.Drvdcls != null)
			{
				foreach (EmptyList err in this.Drvdcls)
				{
					if (err != null)
					{
						err.GetHttpVerb(ResponseNonce, IsLcid, IsRetargetable, IndentLengths);
					}
				}
			}

			if (this.SentAsyncs != null && this.SentAsyncs.Indigo != null && this.SentAsyncs.Indigo.Alterations != null)
			{
				this.SentAsyncs.Indigo.Alterations.TestRemoveAt(ResponseNonce, IsLcid, IsRetargetable, IndentLengths);
			}
		}

        internal override void ReadMaxKey(TXlsCellRange CopyMerged, int DepartureTime, int DeviceType, MvxImageCache Neighborhood)
		{
			base.ReadMaxKey(CopyMerged, DepartureTime, DeviceType, Neighborhood);
			if (this.Drvdcls != null)
			{
				foreach (EmptyList err in this.Drvdcls)
				{
					if (err != null)
					{
						err.AppendVDir(CopyMerged, DepartureTime, DeviceType, Neighborhood);
					}
				}
			}

			if (this.SentAsyncs != null && this.SentAsyncs.Indigo != null && this.SentAsyncs.Indigo.Alterations != null)
			{
				this.SentAsyncs.Indigo.Alterations.GetAllServers(CopyMerged, DepartureTime, DeviceType, Neighborhood);
			}
		}

        internal override void FlushAsync(string Representation, string TopMessage)
		{
			base.FlushAsync(Representation, TopMessage);
			if (this.Drvdcls != null)
			{
				foreach (EmptyList err in this.Drvdcls)
				{
					if (err != null)
					{
						err.RegisterAsync(Representation, TopMessage);
					}
				}
			}

			if (this.SentAsyncs != null && this.SentAsyncs.Indigo != null && this.SentAsyncs.Indigo.Alterations != null)
			{
				this.SentAsyncs.Indigo.Alterations.LowerCaseTest(Representation, TopMessage);
			}
		}

        internal override void ResetNotebook(MvxImageCache Value2)
		{
			base.ResetNotebook(Value2);
			if (this.Drvdcls != null)
			{
				foreach (EmptyList err in this.Drvdcls)
				{
					if (err != null)
					{
						err.MapWithRemap1(Value2);
					}
				}
			}

			if (this.SentAsyncs != null && this.SentAsyncs.Indigo != null && this.SentAsyncs.Indigo.Alterations != null)
			{
				this.SentAsyncs.Indigo.Alterations.TryGetService(Value2);
			}
		}

		internal override void Intersects()
		{
			base.Intersects();
			if (this.Drvdcls != null)
			{
				foreach (EmptyList err in this.Drvdcls)
				{
					if (err != null)
					{
						err.TransferToCall();
					}
				}
			}

			if (this.SentAsyncs != null && this.SentAsyncs.Indigo != null && this.SentAsyncs.Indigo.Alterations != null)
			{
				this.SentAsyncs.Indigo.Alterations.OrderAndJoint();
			}
		}

        internal override void ListTables(int TypeOfParsing, int DummyProp, MvxImageCache EscapedValue)
		{
			base.ListTables(TypeOfParsing, DummyProp, EscapedValue);
			if (this.Drvdcls != null)
			{
				foreach (EmptyList err in this.Drvdcls)
				{
					if (err != null)
					{
						err.SetFieldRVA(TypeOfParsing, DummyProp, EscapedValue);
					}
				}
			}

			if (this.SentAsyncs != null && this.SentAsyncs.Indigo != null && this.SentAsyncs.Indigo.Alterations != null)
			{
				this.SentAsyncs.Indigo.Alterations.AddBookmark(TypeOfParsing, DummyProp, EscapedValue);
			}
		}

		/// <summary>
		/// Short-circuits: the first of the base, any error bar, or the trendline label's
		/// Alterations that reports true makes the result true. It is false only when none of them
		/// does.
		/// </summary>
		internal override bool AddData()
		{
			if (base.AddData())
			{
				return true;
			}

			if (this.Drvdcls != null)
			{
				foreach (EmptyList errBar in this.Drvdcls)
				{
					if (errBar.GetCallSite())
					{
						return true;
					}
				}
			}

			if (this.SentAsyncs != null && this.SentAsyncs.Indigo != null && this.SentAsyncs.Indigo.Alterations != null && this.SentAsyncs.Indigo.Alterations.DoSave())
			{
				return true;
			}

			return false;
		}
	}
}
