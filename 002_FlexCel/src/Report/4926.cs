/*
 * Report tag nodes that act on the sheet at the cell where the tag sits. LoggingRule evaluates a
 * stored expression at the parser's position. AXmlElement parses four image position parameters
 * and passes them on through FloatConstant.EndRowKey. BecomeShutdown sets a deletion flag.
 * MdbWriter and LogEvent show, hide, autofit or size a row or column. LazyInit validates global
 * autofit options once at construction and later copies them into FloatConstant.ReceivingLock.
 * UnknownOption calls RenderScripts on a column. Each TestUnion override does its work around a
 * call to the base TestUnion.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class LoggingRule: MetaDataImport
	{
		private TOneCellValue HttpErrorMask;

		internal LoggingRule(TOneCellValue RoundingMode): base(0)
		{
			HttpErrorMask = RoundingMode;
		}

		/// <summary>
		/// The property always reports the fixed value 255, cast to WriterNode.
		/// </summary>
		internal override WriterNode UpdatedTime { get { return (WriterNode)255; } }


		/// <summary>
		/// A fresh FloatConstant takes three settings from the parser. The stored expression is
		/// then evaluated at the parser's four coordinates, and the result in TypeRole is wrapped
		/// by MediaMixin1.
		/// </summary>
		internal override object AddEdge(TFunctionSpec CanRedo, TTagParser Library, TimerType IntValue, Continue CreatedForm, PersonElement ShortcutKey)
		{
			FloatConstant value = new FloatConstant();
			value.AllFactories = Library.IsEnumeration;
			value.Readable = Library.SourceMember;
			value.PossibleTypes = Library.ProfilingOff;

			HttpErrorMask.XmlInputIs(Library.INTEGER, Library.Admin, Library.FoundIssues, Library.PostRequest, value);

			return MetaDataImport.MediaMixin1(value.TypeRole);
		}

		/// <summary>
		/// Always returns false, whatever node it is compared with.
		/// </summary>
		internal override bool AddWidgetItem(MetaDataImport GenericList)
		{
			return false;
		}
	}


	internal class AXmlElement: ChromeNode
	{
		/// <summary>
		/// Holds the parsed alignments and optional height and width expressions, handed to the
		/// base through EndRowKey.
		/// </summary>
		internal CloudsData FtCreationTime;

		/// <summary>
		/// The constructor is private, so instances come from MaybeType after their parameters are
		/// parsed.
		/// </summary>
		private AXmlElement(string OptionValues, TOneCellValue CacheControl, PersonError BsonType, BlobHeap LongValue, TOneCellValue YadisLocation, TOneCellValue NotBetween): 
			 base(OptionValues, TValueType.ImgPos, -1)
		{
			FtCreationTime = new CloudsData(BsonType, LongValue, YadisLocation, NotBetween);
		}

		protected override void TestUnion(int RootPath, int Database, int HttpBadRequest, int AdoUtil, FloatConstant BeginRegexType)
		{
			// EndRowKey is set before calling base so the base processing can see the image
			// position data.
			BeginRegexType.EndRowKey = FtCreationTime;
			base.TestUnion(RootPath, Database, HttpBadRequest, AdoUtil, BeginRegexType);
		}

		/// <summary>
		/// Splits the tag text into at most four parameters. Any parameter left null keeps its
		/// default: TargetNames, SectionName, or no height or width expression.
		/// </summary>
		internal static AXmlElement MaybeType(ExcelFile QueueCount, DebugLogger CurrentVal, MiniObject FooValue, FlexCelReport EqualsKeyword, TOneCellValue StringProperty, TRichString ChildProperty, TRichString Notifications)
		{
			PersonError horzAlign = PersonError.TargetNames;
			BlobHeap vertAlign = BlobHeap.SectionName;
			TOneCellValue height = null;
			TOneCellValue width = null;


			TRichString[] param = new TRichString[4];
			PutUserData.TestUnixEpoch(ChildProperty, Notifications, param, true);
			if (param[0] != null)
			{
				horzAlign = RShiftInteger(param[0].ToString());
			}

			if (param[1] != null)
			{
				vertAlign = CustomMarshal2(param[1].ToString());
			}

			// The -1 values are passed by ref, so GetAction can fill in the dimension it finds
			// before SetupBase uses it.
			int heightDim = -1;
			int widthDim = -1;

			if (param[2] != null)
			{
				height = PutUserData.SetupBase(PutUserData.GetAction(QueueCount, param[2], ref heightDim), 
					QueueCount, CurrentVal, heightDim, FooValue, EqualsKeyword);
			}

			if (param[3] != null)
			{
				width = PutUserData.SetupBase(PutUserData.GetAction(QueueCount, param[3], ref widthDim),
					QueueCount, CurrentVal, widthDim, FooValue, EqualsKeyword);
			}

			// The node's name is the text of ChildProperty.
			return new AXmlElement(ChildProperty.ToString(), StringProperty, horzAlign, vertAlign, height, width);
		}

		/// <summary>
		/// Blank or null text gives the default. Matching ignores case but uses the untrimmed text,
		/// so only a blank check trims. Any other text raises ErrInvalidImgPosParameter and lists
		/// the three accepted words.
		/// </summary>
		private static PersonError RShiftInteger(string PreviousTool)
		{
			if (PreviousTool == null||PreviousTool.Trim().Length == 0) return PersonError.TargetNames;
			if (string.Equals(PreviousTool, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase)) return PersonError.StartXPos;
			if (string.Equals(PreviousTool, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return PersonError.Static;
			if (string.Equals(PreviousTool, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase)) return PersonError.DbType;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, PreviousTool, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);
			return PersonError.TargetNames;
		}

		/// <summary>
		/// Same scheme as RShiftInteger, but the accepted words are left, center and right.
		/// </summary>
		private static BlobHeap CustomMarshal2(string HasBeenStopped)
		{
			if (HasBeenStopped == null || HasBeenStopped.Trim().Length == 0) return BlobHeap.SectionName;
			if (string.Equals(HasBeenStopped, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase)) return BlobHeap.TypeStack;
			if (string.Equals(HasBeenStopped, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return BlobHeap.ExplicitThis;
			if (string.Equals(HasBeenStopped, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase)) return BlobHeap.InvalidMinute;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, HasBeenStopped, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);
			return BlobHeap.SectionName;
		}
	}


	internal class BecomeShutdown: ChromeNode
	{
		internal BecomeShutdown(string OperationType, TOneCellValue LockOwners) : 
			base(OperationType, TValueType.ImgDelete, -1)
		{
		}

		protected override void TestUnion(int AsByteArray, int Derived, int HostName, int ShowEndOfLine, FloatConstant CanToggle)
		{
			// The flag is set before calling base so the base processing acts on the deletion.
			CanToggle.DelegateTypes = true;
			
			base.TestUnion(AsByteArray, Derived, HostName, ShowEndOfLine, CanToggle);

		}
	}

	internal class MdbWriter : Localization
	{
		internal MdbWriter(string CommandNames, TOneCellValue InterestedIn, TRichString[] MenuCategory)
			 : base(CommandNames, InterestedIn, TValueType.RowHeight, MenuCategory)
		{
		}

		/// <summary>
		/// Works only when a workbook is attached, but base is always called. The row is
		/// HandlerDef+1+CharValue. The default case sets the height in twentieths of a point, so 15
		/// becomes 300.
		/// </summary>
		protected override void TestUnion(int HandlerDef, int Issuer, int CharValue, int FixedInstances, FloatConstant IssueMarker)
		{
			if (IssueMarker.Readable != null)
			switch (IsCompleted)
			{
				case OffsetTable.ClientProcess:
					IssueMarker.Readable.SetRowHidden(HandlerDef + 1 + CharValue, false);
					break;
				case OffsetTable.CodeWScope:
					IssueMarker.Readable.SetRowHidden(HandlerDef + 1 + CharValue, true);
					break;
				case OffsetTable.GotoRemoval2:
					GetCertificate(IssueMarker.Readable);
					// The merged bounds are looked up once and cached in ExtraMembers for later
					// calls.
					if (ExtraMembers == null)
						ExtraMembers = IssueMarker.Readable.CellMergedBounds(HandlerDef + 1, Issuer + 1);

					// A cell merged over more than one row is passed with the flag set to true.
					bool NotAutofit = ExtraMembers.RowCount > 1;
					
					// Both limits are scaled by 20 and rounded, so 12.5 gives 250.
					IssueMarker.Readable.MarkRowForAutofit(HandlerDef + 1 + CharValue, true, NoEncryption, FNaked, 
						(int) Math.Round(CurrentNSVar * 20), (int) Math.Round(TypeSpec * 20), NotAutofit);

					// Prototype is set only while it is still zero, so a value already chosen is
					// not overwritten.
					if (IssueMarker.ReceivingLock != null && (int) IssueMarker.ReceivingLock.Prototype == 0)
					{
						IssueMarker.ReceivingLock.Prototype = Launchpad2.XOrigin;
					}
					break;
				default:
					IssueMarker.Readable.SetRowHeight(HandlerDef + 1 + CharValue, (int) Math.Round(NoEncryption*20));
					break;
			}

			base.TestUnion(HandlerDef, Issuer, CharValue, FixedInstances, IssueMarker);

		}
	}

	internal class LogEvent : Localization
	{
		internal LogEvent(string AllEvents1, TOneCellValue TreeView, TRichString[] IsXrds)
			 : base(AllEvents1, TreeView, TValueType.ColumnWidth, IsXrds)
		{
		}

		/// <summary>
		/// Mirrors MdbWriter for columns, at column PropertyList+1+Headliner. Widths use units of
		/// 1/256 character, so 8.43 gives 2158.
		/// </summary>
		protected override void TestUnion(int CanRemove, int PropertyList, int NIndexesWas, int Headliner, FloatConstant FullNameCache)
		{
			if (FullNameCache.Readable != null)
				switch (IsCompleted)
				{
					case OffsetTable.ClientProcess:
						FullNameCache.Readable.SetColHidden(PropertyList + 1 + Headliner, false);
						break;
					case OffsetTable.CodeWScope:
						FullNameCache.Readable.SetColHidden(PropertyList + 1 + Headliner, true);
						break;
					case OffsetTable.GotoRemoval2:
						GetCertificate(FullNameCache.Readable);
						if (ExtraMembers == null)
							ExtraMembers = FullNameCache.Readable.CellMergedBounds(CanRemove + 1, PropertyList + 1);
						// A merge spanning more than one column sets the flag to true.
						bool NotAutofit = ExtraMembers.ColCount > 1;
						FullNameCache.Readable.MarkColForAutofit(PropertyList + 1 + Headliner, true, NoEncryption, FNaked, 
							(int) Math.Round(CurrentNSVar * 256), (int) Math.Round(TypeSpec * 256), NotAutofit);

						if (FullNameCache.ReceivingLock != null && (int) FullNameCache.ReceivingLock.Prototype == 0)
						{
							FullNameCache.ReceivingLock.Prototype = Launchpad2.XOrigin;
						}
						break;
					default:
						FullNameCache.Readable.SetColWidth(PropertyList + 1 + Headliner, (int) Math.Round(NoEncryption*256));
						break;
				}

			base.TestUnion(CanRemove, PropertyList, NIndexesWas, Headliner, FullNameCache);
		}
	}


	internal class LazyInit: ChromeNode
	{
		/// <summary>
		/// Each option is checked here, so bad tag text fails at construction time. "On" sets
		/// SegCod, "off" leaves it at its default value, and anything else throws.
		/// </summary>
		internal LazyInit(string Ethnicity, TOneCellValue DataPath, string BirthDateRaw, string Checksum, string CursorPosition, string UseCheckpoints, string ColumnName)
			 : base(Ethnicity, TValueType.AutofitSettings, -1)
		  {
			  if (string.Equals(BirthDateRaw, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase))
				 SegCod = Launchpad2.Aspect34;
			  else if (!string.Equals(BirthDateRaw, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase))
				  FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, BirthDateRaw, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);

			  if (string.Equals(Checksum, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase))
				 NotResolved = true;
			  else if (string.Equals(Checksum, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase))
				  NotResolved = false;
			  else
				  FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, Checksum, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);

			  // The value is a percentage: empty gives 1, "90" gives 0.9.
			  if (CursorPosition == null || CursorPosition.Length == 0)
				 TimeDefault = 1;
			  else
			  {
				  double val = 0;
				  if (DbiDbgHdr.ConvertFrom(CursorPosition, CultureInfo.InvariantCulture, out val))
					 TimeDefault = val/100;
				  else
					  FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, CursorPosition);
			  }

			  if (UseCheckpoints == null || UseCheckpoints.Length == 0)
				 CommitTimeout = 0;
			  else
			  {
				  double val = 0;
				  // Convert.ToInt32 rounds to the nearest even number, so 2.5 becomes 2.
				  if (DbiDbgHdr.ConvertFrom(UseCheckpoints, CultureInfo.InvariantCulture, out val))
					 CommitTimeout = Convert.ToInt32(val);
				  else
					  FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, UseCheckpoints);
			  }

			  // Empty gives OnLastCell. The none and balanced keywords are tried before the first
			  // and last forms with an offset.
			  if (ColumnName == null || ColumnName.Length == 0)
				 Wrapper = TAutofitMerged.OnLastCell;
			  else if (string.Equals(ColumnName, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase))
				 Wrapper = TAutofitMerged.None;
			  else if (string.Equals(ColumnName, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase))
				 Wrapper = TAutofitMerged.Balanced;
			  else
			  {
				 if (!Test3Keys(ColumnName, ReportTag.StrAutofitModeFirst, "+", 
					 TAutofitMerged.OnFirstCell, TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell, TAutofitMerged.OnFourthCell, TAutofitMerged.OnFifthCell))
				 {
					 if (!Test3Keys(ColumnName, ReportTag.StrAutofitModeLast, "-", TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne, 
						 TAutofitMerged.OnLastCellMinusTwo, TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour))
						 FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, ColumnName, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
				 }
			  }
		  }

		/// <summary>
		/// Matches a prefix, then an optional sign and an index into LowerCase. For example
		/// "Last-2" selects OnLastCellMinusTwo, and "First" alone selects OnFirstCell. Returns
		/// false only when the prefix does not match. A missing sign, bad number, or index outside
		/// 0..4 throws.
		/// </summary>
		private bool Test3Keys(string ActionMethod, string HttpCache, string CorProcess, params TAutofitMerged[] LowerCase)
		{
			if (!ActionMethod.StartsWith(HttpCache, StringComparison.OrdinalIgnoreCase)) return false;
			string colMerge = ActionMethod.Substring(HttpCache.Length).Trim();
			if (colMerge.Length == 0)
			{
				Wrapper = LowerCase[0];
				return true;
			}

			if (!colMerge.StartsWith(CorProcess, StringComparison.Ordinal))
				FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, ActionMethod, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			colMerge = colMerge.Substring(1);
			
			double val = 0;
			if (DbiDbgHdr.ConvertFrom(colMerge, CultureInfo.InvariantCulture, out val))
			{
				int LineCol = Convert.ToInt32(val);

				if (LineCol < 0 || LineCol >= LowerCase.Length)
					FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, ActionMethod, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
				
				Wrapper = LowerCase[LineCol];
				return true;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, ActionMethod, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			return false;
		}

		/// <summary>
		/// These fields keep their type defaults when the constructor leaves them unset.
		/// </summary>
		private Launchpad2 SegCod;
		private bool NotResolved;
		private double TimeDefault;
		private int CommitTimeout;
		private TAutofitMerged Wrapper;

		protected override void TestUnion(int ObjectsLoaded, int KeepFileOpen, int LastExtent, int LastAccessDate, FloatConstant IsNullable)
		{
			// Base runs first, then all five settings are copied into ReceivingLock when one is
			// present.
			base.TestUnion(ObjectsLoaded, KeepFileOpen, LastExtent, LastAccessDate, IsNullable);

			if (IsNullable.ReceivingLock != null)
			{
				IsNullable.ReceivingLock.Prototype = SegCod;
				IsNullable.ReceivingLock.ConsumerKey = TimeDefault;
				IsNullable.ReceivingLock.BusConfig = CommitTimeout;
				IsNullable.ReceivingLock.MethodOpened = NotResolved;
				IsNullable.ReceivingLock.CurrentSchema = Wrapper;
			}
		}
	}

	internal class UnknownOption: ChromeNode
		{
			internal UnknownOption(string Signum, TOneCellValue Param1)
				: base(Signum, TValueType.VPageBreak, -1)
			{
			}

			protected override void TestUnion(int AssignmentsId, int BirthdayDT, int CanSet, int RemoveAccessor, FloatConstant FormatMessage)
			{
				// The column index is built the same way as in LogEvent, from the second and
				// fourth arguments.
				if (FormatMessage.Readable != null) FormatMessage.Readable.RenderScripts(BirthdayDT + 1 + RemoveAccessor, true);

				base.TestUnion(AssignmentsId, BirthdayDT, CanSet, RemoveAccessor, FormatMessage);
			}
		}

}
