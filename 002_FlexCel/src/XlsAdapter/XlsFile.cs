using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Main class for working with Excel files, it has methods for reading and writing .XLS files.
	/// </summary>
	/// <remarks>This class includes methods for inserting and deleting rows in a spreadsheet, copying ranges, setting formats or styles and reading and writing to and from .XLS files.
	/// It can be used to generate dynamic Excel files, do calculations and insert reports and charts in spreadsheets.
	/// <para>Typically to read a file you should use <see cref="Open(string)"/> method. This will happen when the object is created, if you use a constructor 
	/// that takes a filename, or at a later time, when calling <see cref="Open(string)"/>. 
	/// You can work later with this spreadsheet by using <see cref="ActiveSheet">Selecting a sheet</see>, and then reading or writing values.</para>
	/// <para>If you do not want to read a spreadsheet file but create one from scratch, the best way would be to create a new <see cref="NewFile">empty template</see> and then 
	/// assign the values you want to export to cells. The resulting workbook will have a default 
	/// empty sheet which then can be populated with data.</para>
	/// </remarks>
	[ClassInterface(ClassInterfaceType.None)]
#if !COMPACTFRAMEWORK
	[ComVisible(false)]
#endif
	[DebuggerDisplay("Filename: {" + nameof(ActiveFileName) + "}, ActiveSheet: {" + nameof(SheetName) + "}, Rows: {" + nameof(RowCount) + "}")]
	public partial class XlsFile : ExcelFile
	{

		#region Fields
		private readonly TWorkbook HttpPortCmd;
		private string CommandMargin=string.Empty;
		private byte[] ClassProps;
		private TUnsupportedFormulaList IsSet;
		private XmlPIMapping<TCellAddressWithFileName> Types;
		private byte[] Annotation;
		private HttpCompleted[] CaptionText;
		private int NugetFile;
		private readonly Stack<FlexCel.Core.RootContext> Messenger;
		private int Salt2;
		[Borrower] private TSheet UsingClauses;
		private TRecalcMode CbAssemblyInfo = TRecalcMode.Smart;
		private bool BulkIndex = false;
		private TRecalcVersion TheLogger;
		private bool CommandInstall = false;
		private TCellIndentationRendering WindCnt;
		private double PermitOnly;
		private double PlaceHolder1;
		private bool WidthSpinner;
		private bool ExpectedXml;
		private int DockBarRight = 1;
		private readonly UserService EmptyBuffer = new UserService();
		private TOlePropertySet SystemVersion;
		private TOlePropertySet ScrollTarget;
		private TFileFormats SpeedOrders;
		private readonly Lock RoundtripKind = new Lock();
		private double ViewedSegment = 1;
		private double SnTokenRidMap = 1;
		private double CharSetNotSpec = 1;
		private double NodesPool = 1;
		private int CompactKey = 100;
		private bool FailedMessage = false;
		private bool PixelDepth;
		private bool LeftButton = false;
		private bool QuarterBlock = false;
		internal CV_LineSection OnKey = new CV_LineSection();

		/// <summary>
		/// The workbook this file holds (sheets and workbook data), for the internal classes that read or copy it.
		/// </summary>
		internal TWorkbook f0f2b3cb5d56b49dfab76e9dcddbd9da3 => HttpPortCmd;

		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets a boolean value indicating that this file is a template.
		/// </summary>
		/// <value>True if the file should be treated as a Template, False for a normal workbook.</value>
		public override bool IsXltTemplate
		{
			get
			{
				CreateEventA();
				return HttpPortCmd.ccd624f506ace45beb355f4fbb0c95850;
			}
			set
			{
				CreateEventA();
				HttpPortCmd.ccd624f506ace45beb355f4fbb0c95850 = value;
			}
		}
		private TSheetWindowView SyncApiCbClass
		{
			get
			{
				UsingClauses.GetTaskType();
				EnumValueName(DockBarRight, 1, HttpPortCmd.Globals.ClauseHandlers.Length, FlxParam.Window);
				return UsingClauses.IntentProperty[DockBarRight - 1];
			}
		}

		/// <summary>
		/// The window of the active sheet that the active window shows, under the name the sheet view members read it by: the same as SyncApiCbClass.
		/// </summary>
		private TSheetWindowView b93b9a110092b4710860ac753e81834db => SyncApiCbClass;

		/// <summary>
		/// The currently active window.
		/// </summary>
		/// <remarks>When reading a file, this represents the window that was selected when the file was saved. When creating a new file from a template, this will be the active window in the template.
		/// <see cref="ActiveSheetForActiveWindow"/> is a shortcut that gets or sets the active sheet in the currently active window.</remarks>
		/// <seealso cref="AddWindow"/>
		/// <seealso cref="DeleteWindow"/>
		public override int ActiveWindow
		{
			get
			{
				return DockBarRight;
			}
			set
			{
				DockBarRight = value;
			}
		}

		/// <summary>
		/// Adds a new window to the file.
		/// </summary>
		public override void AddWindow()
		{
			HttpPortCmd.Globals.GetFilledData();
			HttpPortCmd.Sheets.WordBoundary4();
		}

		/// <summary>
		/// Deletes a window. 
		/// </summary>
		/// <param name="windowIndex">Index of the window to delete.</param>
		public override void DeleteWindow(int windowIndex)
		{
			if (WindowCount <= 1)
			{
				FlxMessages.ThrowException(FlxErr.MustHaveAtLeastOneWindow);
			}
			
			EnumValueName(windowIndex, 1, WindowCount, FlxParam.SheetIndex);
			HttpPortCmd.Globals.FormatObject(windowIndex - 1);
			HttpPortCmd.Sheets.NoOtherStreams(windowIndex - 1);
		}

		/// <summary>
		/// Returns the numer of windows (<see cref="ActiveWindow"/>) in this file.
		/// </summary>
		public override int WindowCount
		{
			get
			{
				return HttpPortCmd.Globals.ClauseHandlers.Length;
			}
		}

		/// <summary>
		/// Gets or sets the active sheet in the currently active window.
		/// </summary>
		/// <remarks>
		/// <code>
		/// xls.ActiveWindow = 1;
		/// xls.ActiveSheet = 1; //Sheet 1 is active in Window 1.
		/// xls.AddWindow();  
		/// xls.ActiveSheet = 2; //Sheet 2 is active in Window 2.
		/// </code>
		/// </remarks>
		public override int ActiveSheetForActiveWindow
		{
			get
			{
				Logical3();
				return HttpPortCmd.NDCTest(ActiveWindow - 1) + 1;
			}
			set
			{
				Logical3();
				EnumValueName(value, 1, SheetCount, FlxParam.ActiveSheet);
				checked
				{
					HttpPortCmd.TryGetArity(ActiveWindow - 1, value - 1);
				}
			}
		}

		#endregion

		#region Public Methods
		#endregion
		#region Private Static Methods
		private static UserService FirstOrDefault()
		{
			UserService ret = new UserService();
			BogusOneInput(ret, new FlexCel.AddinFunctions.DurationImpl(false));
			BogusOneInput(ret, new FlexCel.AddinFunctions.DurationImpl(true));
			BogusOneInput(ret, new FlexCel.AddinFunctions.EDateImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.CoupDaysBSImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.CoupDaysImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.CoupDaysNCImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.CoupNCDImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.CoupNumImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.CoupPCDImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.YearFracImpl());

			BogusOneInput(ret, new FlexCel.AddinFunctions.Bin2DecImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.Bin2OctImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.Bin2HexImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.Dec2BinImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.Dec2OctImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.Dec2HexImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.Oct2BinImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.Oct2DecImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.Oct2HexImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.Hex2BinImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.Hex2DecImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.Hex2OctImpl());

			BogusOneInput(ret, new FlexCel.AddinFunctions.IsOddImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.IsEvenImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.DeltaImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.DollarDeImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.DollarFrImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.EffectImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.EOMonthImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.FactDoubleImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.GcdImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.GeStepImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.LcmImpl());

			BogusOneInput(ret, new FlexCel.AddinFunctions.MRoundImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.MultinomialImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.NetWorkDaysImpl(false));
			IsMacOsX(ret, new FlexCel.AddinFunctions.NetWorkDaysImpl(true), TUserDefinedFunctionLocation.Internal);
			BogusOneInput(ret, new FlexCel.AddinFunctions.WorkDayImpl(false));
			IsMacOsX(ret, new FlexCel.AddinFunctions.WorkDayImpl(true), TUserDefinedFunctionLocation.Internal);
			BogusOneInput(ret, new FlexCel.AddinFunctions.NominalImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.QuotientImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.RandBetweenImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.SeriesSumImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.SqrtPiImpl());

			BogusOneInput(ret, new FlexCel.AddinFunctions.WeekNumImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.ConvertImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.XIRRImpl());
			BogusOneInput(ret, new FlexCel.AddinFunctions.XNPVImpl());

			return ret;
		}

		private static void BogusOneInput(UserService userFunctionRegistrySealed, TUserDefinedFunction userDefinedFunction)
		{
			IsMacOsX(userFunctionRegistrySealed, userDefinedFunction, TUserDefinedFunctionLocation.External);
		}

		private static void IsMacOsX(UserService registry, TUserDefinedFunction function, TUserDefinedFunctionLocation location)
		{
			registry.Add(new FlexCel.Core.LazySeq(location, function));
		}
		#endregion
		#region Private Methods

		private void Logical3()
		{
			if (NugetFile < 1)
			{
				FlxMessages.ThrowException(FlxErr.ErrNotConnected);
			}
		}

		private void CreateEventA()
		{
			if (HttpPortCmd == null || !HttpPortCmd.MasterColumns)
			{
				FlxMessages.ThrowException(FlxErr.ErrNotConnected);
			}
		}

		private TSheet BaseNestedJavaTypeName
		{
			get
			{
				return UsingClauses;
			}
		}

		/// <summary>
		/// The active sheet, under the name the sheet and object members read it by: the same object as UsingClauses.
		/// </summary>
		private TSheet y589299e8740f4eb087f4d45060c5e1dd
		{
			get
			{
				return UsingClauses;
			}
		}
		
		private static void IsSubtypeOf(int row1, int col1)
		{
			if (row1 < 1 || row1 > FlxConsts.Max_Rows + 1) FlxMessages.ThrowException(FlxErr.ErrInvalidRow, row1);
			if (col1 < 1 || col1 > FlxConsts.Max_Columns + 1) FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, col1);
		}

		private static void Test1x0x0(int row, int col)
		{
			if (row < 0 || row > FlxConsts.Max_Rows + 1) FlxMessages.ThrowException(FlxErr.ErrInvalidRow, row);
			if (col < 0 || col > FlxConsts.Max_Columns + 1) FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, col);
		}

		private static void StopWatching(int col1)
		{
			if (col1 < 1 || col1 > FlxConsts.Max_Columns + 1) FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, col1);
		}

		private void InsertEntity(int worksheet)
		{
			if (worksheet < 1 || worksheet > HttpPortCmd.Sheets.u583d064429a74a0e99d53aa6d21d4912) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, worksheet, 1, HttpPortCmd.Sheets.u583d064429a74a0e99d53aa6d21d4912);
		}

		private void DownloadText(TXlsCellRange[] range1)
		{
			Logical3();
			for (int i = 0; i < (range1).Length; i++) 
			{
				if (range1[i] == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRange, FlexCel.Core.ReactiveList.ValueToText(null));
				IsSubtypeOf(range1[i].Top, range1[i].Left);
				IsSubtypeOf(range1[i].Bottom, range1[i].Right);
			}
		}

		private static void ParseBoolean(ref int one, ref int two)
		{
			int tmp = one;
			one = two;
			two = tmp;
		}

		private void FillList()
		{
			UsingClauses.GetAllTypeMaps();
		}

		#endregion

		
		#region IExcelFile Members
		
		internal TWorkbook BaseConfigDirNative
		{
			get
			{
				return HttpPortCmd;
			}
		}


		internal override TTokenCache AccessorSecond
		{
			get
			{
				return HttpPortCmd.Globals.TimeSpanField;
			}
		}

		internal override InstanceProxy SetGamma(TOpenXmlReader arrayIndex)
		{
			return StackFrameNode.SchemeField.Close3(arrayIndex, this);	
		}

		internal override void PrintModifiers(HttpCompleted[] macroParts)
		{
			CaptionText = macroParts;
		}

		internal override HttpCompleted[] ReleaseLock()
		{
			return CaptionText;
		}

		
		/// <summary>
		/// Gets the current Excel File format that this <see cref="XlsFile"/> is handling.
		/// </summary>
		/// <value>The current file format. If a new file is created with <see cref="ExcelFile.NewFile"/>, the returned format will be the format of the template. </value>
		public override TExcelFileFormat ExcelFileFormat
		{
			get
			{
				CreateEventA();
				TExcelFileFormat ret = HttpPortCmd.Globals.k23234df6a00049d59619bdab6c99a5ba.GetIDList();
				if (ret >= TExcelFileFormat.Xlsx) return HttpPortCmd.Globals.q7d2381fbd90146a6add6a330e2233c0e.FileFormat();
				return ret;
			}
		}


		
		/// <summary>
		/// Works ONLY for xlsx format (<see cref="TExcelFileFormat"/>).
		/// <para>Gets/Sets if the (xlsx) file is in Import Translate mode (mc:Ignorable) or not.
		/// </para> 
		/// </summary>
		/// <remarks>
		/// Openxml files may include, in the  mc:Ignorable attribute, tags that are not in the OpenXml standard, 
		/// but are readable by a given Excel version. These tags are usually ignored and the file is threated as strictly conformant.
		/// <para>When XlsxExtraCompatibility is true, any new xml elements read from the file on are left as is, so any properties
		/// recognized as "extra" are kept when the file is saved. Use <see cref="StrictOpenXml"/> for more 
		/// advanced options.</para>
		/// <para>The most some of the most commonly present extensions are:</para>
		/// <list type="bullet">
		/// <item><description>Office2007 extra styles. (Named and unnammed, in "Styles" and "Cell Styles" dialog.)</description></item>
		/// <item><description>Office 2010 extra styles. (Named and unnammed, in "Styles" and "Cell Styles" dialog.)</description></item>
		/// <item><description>Data bars extra options.</description></item>
		/// <item><description>Rich Text Runs extra font options.</description></item>
		/// <item><description>Conditional formatting extra options.</description></item>
		/// <item><description>Gradient fills options.</description></item>
		/// <item><description>Data Validation extra options.</description></item>
		/// </list>
		/// </remarks>
		/// <seealso cref="XlsxCompatibilityConvertIndexedColorsToRGB"/>
		/// <seealso cref="StrictOpenXml"/>
		public override bool XlsxExtraCompatibility
		{
			get
			{
				return FailedMessage;
			}
			set
			{
				FailedMessage = value;
			}
		}

		/// <summary>
		/// Works ONLY for xlsx format (<see cref="ExcelFileFormat"/>).
		/// <para>Gets/Sets if the (xlsx) file will try to convert indexed colors to RGB or not.
		/// </para> 
		/// </summary>
		/// <remarks>
		/// Office 365 tables with conditional formats, can use indexed colors instead of RGB.
		/// When this value is true, FlexCel converts these indexed colors to RGB to maintain compatibility with the rest of the file.
		/// If file format is not Xlsx, the value of <see cref="XlsxCompatibilityConvertIndexedColorsToRGB"/> is ignored.
		///</remarks>
		/// <seealso cref="XlsxExtraCompatibility"/>
		/// <seealso cref="ExcelFileFormat"/>
		public override bool XlsxCompatibilityConvertIndexedColorsToRGB
		{
			get
			{
				return PixelDepth;
			}
			set
			{
				PixelDepth = value;
			}
		}

		/// <summary>
		/// Works ONLY for xlsx format (<see cref="TExcelFileFormat"/>).
		/// <para>Gets/Sets if the xlsx file should be treated as Strictly Conformant (mc:Ignorable) to the OpenXml standard, or in read/write mode, where all the file attributes are preserved when possible. 
		/// </para> 
		/// </summary>
		/// <seealso cref="XlsxExtraCompatibility"/>
		/// <seealso cref="XlsxCompatibilityConvertIndexedColorsToRGB"/>
		/// <remarks>
		/// <para>Openxml files may include, in the  mc:Ignorable attribute, tags that are not in the OpenXml standard, 
		/// but are readable by a given Excel version. These tags are usually ignored and the file is threated as strictly conformant.</para>
		/// </remarks>
		public override bool StrictOpenXml
		{
			get
			{
				return LeftButton;
			}
			set
			{
				LeftButton = value;
			}
		}

		#endregion

		/// <summary>
		/// Gets or sets a built in number format used for numbers.
		/// </summary>
		/// <param name="formatIndex">Index of the format to get or set.</param>
		/// <returns>A string containing the format.</returns>
		/// <remarks>
		/// The indicated value is a list of built in format indexes. See the following webpage: <a href="http://office.microsoft.com/en-us/excel-help/create-or-delete-a-custom-number-format-HP005189532.aspx?CTT=1">Built-in number formats in Excel</a> for possible index values.
		/// </remarks>
		public static string GetBuiltInFormat(int formatIndex)
		{
			return TFormatList.Reformat(formatIndex);
		}

		/// <summary>
		/// Changes a built in Format.
		/// </summary>
		/// <param name="formatIndex">Index of the format to get or set.</param>
		/// <param name="format">Format.</param>
		/// <remarks>
		/// The indicated value is a list of built in format indexes. See the following webpage: <a href="http://office.microsoft.com/en-us/excel-help/create-or-delete-a-custom-number-format-HP005189532.aspx?CTT=1">Built-in number formats in Excel</a> for possible index values.
		/// </remarks>
		public static void SetBuiltInFormat(int formatIndex, string format)
		{
			TFormatList.AddText(formatIndex, format);
		}

		/// <summary>
		/// Gets or sets the current file name (path) for this spreadsheet. If there is no file, then it returns empty string.
		/// </summary>
		public override string ActiveFileName
		{
			get
			{
				return CommandMargin;
			}
			set
			{
				CommandMargin = value;
			}
		}


		#region DefinedNames

		#endregion

		/// <summary>
		/// Initializes a new instance of <see cref="XlsFile"/>.
		/// </summary>
		public XlsFile()
		{
			CommandMargin = string.Empty;
			HttpPortCmd = new TWorkbook(this, OnKey);
			CbAssemblyInfo = TRecalcMode.Smart;
			BulkIndex = false;
			CommandInstall = false;
			Messenger = new Stack<FlexCel.Core.RootContext>();
			SpeedOrders = TFileFormats.Xls;
		}
		
		/// <summary>
		/// Initializes a new instance of <see cref="XlsFile"/>, and activates or not the possibility of overwriting files with <see cref="Save"/>, 
		/// if you use that default, a <see cref="FlxIoException"/> will be thrown when trying to write to an existing file.
		/// </summary>
		/// <param name="aAllowOverwritingFiles">Allows overwritting files when using <see cref="Save"/>.</param>
		public XlsFile(bool aAllowOverwritingFiles): this()
		{
			AllowOverwritingFiles = aAllowOverwritingFiles;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="XlsFile"/>. The specified file will be read, and you will be able to work on it. 
		/// If what you want is to create a new file, use <see cref="ExcelFile.NewFile()"/> instead.
		/// </summary>
		/// <param name="aFileName">File to read.</param>
		public XlsFile(string aFileName)
		{
			CommandMargin = string.Empty;
			HttpPortCmd = new TWorkbook(this, OnKey);
			CbAssemblyInfo = TRecalcMode.Smart;
			BulkIndex = false;
			CommandInstall = false;
			Messenger = new Stack<FlexCel.Core.RootContext>();
			Open(aFileName);
		}

		/// <summary>
		/// Initializes a new instance of <see cref="XlsFile"/>. The specified file will be read, and you will be able to work on it. 
		/// If what you want is to create a new file, use <see cref="ExcelFile.NewFile()"/> instead.
		///Also activates or not the possibility of overwriting opened files with <see cref="Save"/>, 
		///if you use that default, a <see cref="FlxIoException"/> will be thrown when trying to write to an existing file.
		/// </summary>
		/// <param name="aFileName">File to read.</param>
		/// <param name="aAllowOverwritingFiles">Allows overwritting files when using <see cref="Save"/>.</param>
		public XlsFile(string aFileName, bool aAllowOverwritingFiles): this(aFileName)
		{
			AllowOverwritingFiles = aAllowOverwritingFiles;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="XlsFile"/>, and creates a new blank excel file with the specified number of blank sheets.
		/// </summary>
		/// <param name="aSheetCount">Number of sheets on the created file.</param>
		/// <param name="aAllowOverwritingFiles">Allows overwritting files when using <see cref="Save"/>.</param>
		public XlsFile(int aSheetCount, bool aAllowOverwritingFiles)
		{
			CommandMargin = string.Empty;
			HttpPortCmd = new TWorkbook(this, OnKey);
			CbAssemblyInfo = TRecalcMode.Smart;
			BulkIndex = false;
			CommandInstall = false;
			Messenger = new Stack<FlexCel.Core.RootContext>();
			
			AllowOverwritingFiles = aAllowOverwritingFiles;
			NewFile(aSheetCount);
		}

		/// <summary>
		/// Initializes a new instance of <see cref="XlsFile"/>, and creates a new blank excel file with the specified number of blank sheets.
		/// </summary>
		/// <param name="aSheetCount">Number of sheets on the created file.</param>
		/// <param name="aFileFormat">Type of file.</param>
		/// <param name="aAllowOverwritingFiles">Allows overwritting files when using <see cref="Save"/>.</param>
		public XlsFile(int aSheetCount, TExcelFileFormat aFileFormat, bool aAllowOverwritingFiles)
		{
			CommandMargin = string.Empty;
			HttpPortCmd = new TWorkbook(this, OnKey);
			CbAssemblyInfo = TRecalcMode.Smart;
			BulkIndex = false;
			CommandInstall = false;
			Messenger = new Stack<FlexCel.Core.RootContext>();

            AllowOverwritingFiles = aAllowOverwritingFiles;
            NewFileStatic(aSheetCount, aFileFormat);
            
		}
		
		/// <summary>
		/// Initializes a new instance of <see cref="XlsFile"/>. The specified stream will be read (it must be readable and seekable), and you will
		/// be able to work on it.  Stream position will be left at end.
		/// </summary>
		/// <param name="aStream">Stream to read.</param>
		/// <param name="aAllowOverwritingFiles">Allows overwritting file stream when using <see cref="Save(System.IO.Stream)"/>.</param>
		public XlsFile(Stream aStream, bool aAllowOverwritingFiles): this(aAllowOverwritingFiles)
		{
			Open(aStream);
		}

		/// <summary>
		/// Creates a new empty file with the specified number of sheets and file format.
		/// </summary>
		/// <param name="aSheetCount">Number of sheets on the created file.</param>
		/// <param name="fileFormat">Type of file.</param>
		public override void NewFile(int aSheetCount, TExcelFileFormat fileFormat)
		{
			NewFileStatic(aSheetCount, fileFormat);
		}

		/// <summary>
		/// Creates a new empty file with the specified number of sheets and file format.
		/// </summary>
		/// <param name="aSheetCount">Number of sheets on the created file.</param>
		/// <param name="fileFormat">Type of file.</param>
		protected void NewFileStatic(int aSheetCount, TExcelFileFormat fileFormat)
		{
			EnumValueName(aSheetCount, 1, 65531, FlxParam.SheetCount);
			CommandMargin = string.Empty;
			using (Stream template = TWorksheet.MixedGeneric(fileFormat))
			{
				ResetContext(template, false, null, true);
			}

			if (aSheetCount > 1) InsertAndCopySheets(0, 2, aSheetCount - 1);
		}

		/// <summary>
		/// Reads the specified file.
		/// </summary>
		/// <param name="fileName">File to read.</param>
		/// <param name="fileFormat">Type of file to be read.</param>
		/// <param name="delimiter">Delimiter used when the file is a csv or text file.</param>
		/// <param name="firstRow">Row where imported data will be located when importing text or csv files.</param>
		/// <param name="firstCol">Column where imported data will be located when importing text or csv files.</param>
		/// <param name="columnFormats">Types for each column.</param>
		/// <param name="dateFormats">Formats to be used when columns are imported as dates.</param>
		/// <param name="fileEncoding">The character encoding to use.</param>
		/// <param name="detectEncodingFromByteOrderMarks">Indicates whether to look for byte order marks at the beginning of the file.</param>
		public override void Open(string fileName, TFileFormats fileFormat, char delimiter, int firstRow, int firstCol, ColumnImportType[] columnFormats, string[] dateFormats, Encoding fileEncoding, bool detectEncodingFromByteOrderMarks)
		{
			CommandMargin = string.Empty;
			using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				Open(fs, fileFormat, delimiter, firstRow, firstCol, columnFormats, dateFormats, fileEncoding, detectEncodingFromByteOrderMarks);
			}
			CommandMargin = fileName;
		}

		/// <summary>
		/// Reads the specified stream.
		/// </summary>
		/// <param name="aStream">Stream ready to read. It must be seekable.</param>
		/// <param name="fileFormat">Type of file to be read.</param>
		/// <param name="delimiter">Delimiter used when the file is a csv or text file. Use null for csv format and '\t' for text files.</param>
		/// <param name="firstRow">Row where imported data will be located when importing text or csv files.</param>
		/// <param name="firstCol">Column where imported data will be located when importing text or csv files.</param>
		/// <param name="columnFormats">Types for each column.</param>
		/// <param name="dateFormats">Formats to be used when columns are imported as dates. Use null if you don't expect any dates on the file, or if you are 100%
		/// sure that your machine settings will be the same as the machine that exported the data. Or pass new string[]{"MM/dd/yyyy"} to import all the dates assuming the excel file was saved using american settings.</param>
		/// <param name="fileEncoding">The character encoding to use when reading text files.</param>
		/// <param name="detectEncodingFromByteOrderMarks">Indicates whether to look for byte order marks at the beginning of the file.</param>
		/// <overloads>Provides ways to read from a stream.</overloads>
		public override void Open(Stream aStream, TFileFormats fileFormat, char delimiter, int firstRow, int firstCol, ColumnImportType[] columnFormats, string[] dateFormats, Encoding fileEncoding, bool detectEncodingFromByteOrderMarks)
		{
			CommandMargin = string.Empty;
			
			switch (fileFormat)
			{
				case TFileFormats.Automatic:
					WrongUsingTest(aStream);
					if (!ResetContext(aStream, true, fileEncoding, false) && !CreateProfile(aStream, true) && !CastNegation(aStream, true))
					{
						XlsMessages.ThrowException(XlsErr.ErrFileIsNotSupported);
					}

					break;
				case TFileFormats.Xls:
					WrongUsingTest(aStream);
					ResetContext(aStream, false, fileEncoding, false);
					break;
				case TFileFormats.Text:
					using (StreamReader sr = new StreamReader(new FlexCel.Core.BatchSample(aStream), ExcelFile.EncodingNotNull(fileEncoding), detectEncodingFromByteOrderMarks))
					{
						BuildDatabase(sr, delimiter, firstRow, firstCol, columnFormats, dateFormats);
					}
					break;
				case TFileFormats.Pxl:
					WrongUsingTest(aStream);
					CastNegation(aStream, false);
					break;
				case TFileFormats.Xlsx:
				case TFileFormats.Xlsm:
					WrongUsingTest(aStream);
					CreateProfile(aStream, false);
					break;
				default:
					XlsMessages.ThrowException(XlsErr.ErrFileIsNotSupported);
					break;
			}

			FileStream f = aStream as FileStream;
			if (f != null) CommandMargin = f.Name;
			// A text file holds no formula results: its formulas are calculated when it is saved.
			NeedsRecalc = OptionsFullRecalcOnLoad || fileFormat == TFileFormats.Text;
			CommandInstall = false;
			if (RecalcMode == TRecalcMode.Manual) HttpPortCmd.CreateCommands();
			OnVirtualCellEndReading(this, new VirtualCellEndReadingEventArgs());
		}

		private static void WrongUsingTest(Stream stream)
		{
			long len = stream.Length;
			if (len == 0) XlsMessages.ThrowException(XlsErr.ErrFileSize0);
			if (stream.Position >= len) XlsMessages.ThrowException(XlsErr.ErrStreamAtEnd);
		}

		private bool ResetContext(Stream aStream, bool createRtfOnWrongFormat, Encoding xlsFileEncoding, bool newFile)
		{
			TRecordLoader xlsWriter = null;
			bool rawFile = false;
			bool workbookStream = true;
			bool knownHeader = false;
			long base_pos = aStream.Position;
			using (MemoryStream st = new MemoryStream())
			{
				using (TOle2File cfd = new TOle2File(aStream, createRtfOnWrongFormat))
				{
					if (cfd.LocalRaw)
					{
						rawFile = true;
						workbookStream = false;
					}
					else if (!cfd.SoftWait("Workbook", true))
					{
						workbookStream = false;
						if (!cfd.SoftWait("Book", createRtfOnWrongFormat)) 
						{
							aStream.Position = base_pos;
							return false;
						}

						knownHeader = SetMetaInfo(cfd);
					}

					HttpPortCmd.ZeroInZeroOut();
					using (HttpPortCmd.Globals.NotEmpty())
					{
						TSharedStringTable aro = ExecuteHook(HttpPortCmd);
						TVirtualCellReader pointerReqBase = DivRem();

						if (workbookStream | knownHeader) xlsWriter = new TBiff8Loader(cfd, HttpPortCmd.Globals.XFIndexMap, aro, this, HttpPortCmd.Globals.Borders, HttpPortCmd.Globals.Fills, new TEncryptionData(Protection), XlsBiffVersion, HttpPortCmd.Globals.Names, pointerReqBase, HttpPortCmd.Globals.TimeSpanField, HttpPortCmd.Globals);
						else if (rawFile)
						{
							xlsWriter = new TBiff2To4Loader(aStream, HttpPortCmd.Globals.XFIndexMap, aro, this, HttpPortCmd.Globals.Borders, HttpPortCmd.Globals.Fills, new TEncryptionData(Protection), HttpPortCmd.Globals.Names, pointerReqBase, HttpPortCmd.Globals);
							if (!((TBiff2To4Loader)xlsWriter).HidePreview())
							{
								aStream.Position = base_pos;
								return false;
							}
							((TBiff2To4Loader)xlsWriter).CastFromString(xlsFileEncoding);

							string baseName = null;
							if (aStream is FileStream) baseName = Path.GetFileNameWithoutExtension(((FileStream)aStream).Name);
							if (string.IsNullOrEmpty(baseName)) baseName = "Sheet"; 
							baseName = EntryThisSym.ForOpenType(baseName);

							HttpPortCmd.Globals.CompileExpr(1, new TBoundSheetRecord(0, baseName, (string)null));
						}
						else xlsWriter = new MongoQuery(cfd, HttpPortCmd.Globals.XFIndexMap, aro, this, HttpPortCmd.Globals.Borders, HttpPortCmd.Globals.Fills, new TEncryptionData(Protection), XlsBiffVersion, HttpPortCmd.Globals.Names, pointerReqBase, xlsFileEncoding, HttpPortCmd.Globals);

						HttpPortCmd.LengthRange(xlsWriter, Protection);

						xlsWriter.MsgtryRef(HttpPortCmd);
					}

					if (workbookStream)
					{
						cfd.GetCharAt(st, "Workbook", ValidateResult.GetStringIndex<string>());
					}
				}

				if (workbookStream && !newFile)
				{
					ClassProps = st.ToArray();
				}
				else
				{
					ClassProps = OnAgeChanged();
				}

				CaptionText = null;
				SystemVersion = null;
				ScrollTarget = null;
				OnKey.SetFields();
			}

			ActiveBuffer2();
			UsingClauses = HttpPortCmd.Sheets[NugetFile - 1];
			SpeedOrders = TFileFormats.Xls;
			if (xlsWriter != null) xlsWriter.ToStreamAsync();

			if (newFile)
			{
				HttpPortCmd.Sheets[0].SetTop();
				if (HttpPortCmd.Globals.Hierarchy != null) HttpPortCmd.Globals.Hierarchy.j4c2472a6f5f8439a8bf1c29ab7ff91bd = false;
			}
			return true;
		}

		private void ActiveBuffer2()
		{
			for (int i = 0; i < HttpPortCmd.Globals.ClauseHandlers.Length; i++)
				if (HttpPortCmd.NDCTest(i) < 0 || HttpPortCmd.NDCTest(i) >= HttpPortCmd.Globals.SheetCount)
				{
					HttpPortCmd.TryGetArity(i, 0);
				}
			NugetFile = HttpPortCmd.NDCTest(0) + 1;
		}

		private static bool SetMetaInfo(TOle2File cfd)
		{
			byte[] bt = new byte[8];
			long pos = cfd.yb6f990049d2e49088d77bc784cedeed5;
			cfd.HtmlTemplateId(bt, bt.Length);
			cfd.yb6f990049d2e49088d77bc784cedeed5 = pos;
			int reversed = ByteArrayConverter.GetUInt16(bt, 0);
			int xlsx = ByteArrayConverter.GetUInt16(bt, 4);
			int encrypVer = ByteArrayConverter.GetUInt16(bt, 6);
			return reversed == 2057 && xlsx == 1536 && encrypVer == 5;
		}

		private TSharedStringTable ExecuteHook(TWorkbook hc)
		{
			if (VirtualMode) return new TSharedStringTable();
			return hc.Globals.SharedStrings;
		}

		private TVirtualCellReader DivRem()
		{
			if (!VirtualMode) return null;
			return new TVirtualCellReader(this, HttpPortCmd);
		}
	}

}
