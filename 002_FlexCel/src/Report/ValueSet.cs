/*
 * Holds an included workbook as bytes and prepares it for use inside a report. The constructor
 * copies the bytes and opens them once to find the named range and create a FlexCelReport and a
 * Subscribe; unless Container is set, it also preprocesses the template. Run then reopens the
 * stored bytes into a new workbook on each call and applies the preprocessing results. Dispose
 * releases the report and the Subscribe, and OnFileActivity resolves an include file name against
 * the current workbook's folder.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
    internal class ValueSet: IDisposable
    {
        private byte[] AllowDocking;
		private readonly string Thing;
		private ReadOperation NotIntercepted;
		public Subscribe Prepare3;
		private string Commits;
		private readonly bool Container;

		private List<OptionsBase> ByValStr;
		private List<OptionsBase> Magenta;

        private FlexCelReport DefaultSource;
		
		internal ValueSet(byte[] UriElements, string SourcePath, ReadOperation CreditText, Subscribe StateUrl, string ConversationId, int BlobString, AttrRegSym RawValue,
			string ArrayProperty, bool SpecialFolders, FlexCelReport RecentData)
		{
			try
			{
                // Copies the bytes so later changes to the caller's array do not reach this
                // object; preprocessing may later replace this array.
                this.AllowDocking = new byte[UriElements.Length];
			    Array.Copy(UriElements, 0, AllowDocking, 0, this.AllowDocking.Length);
			    this.NotIntercepted = CreditText;
				this.Thing = ConversationId;
				this.Container = SpecialFolders;
				ToStreamAsync(StateUrl, SourcePath, ArrayProperty, RawValue, BlobString, RecentData);
			}
			catch
			{
				// A failed construction releases any report already created before the error
				// propagates.
				this.Dispose();
				throw;
			}

		}


        private static Subscribe SetText(SearchCommands UserQuestion, TXlsCellRange OutputCount, Subscribe DefaultAnswer, string OperatorToken)
		{
			// The Subscribe starts with no table and the BannerStyle operation, and is flagged
			// with FunctionTypes.
			return new Subscribe(UserQuestion, (BuiltinTypes)null, DefaultAnswer, OutputCount, OperatorToken, ReadOperation.BannerStyle, false, string.Empty, false) { FunctionTypes = true };
		}


        private void Invariants(Subscribe OriginalPath, string TestContext, string Sparkplugs, AttrRegSym Updates, int MessageLength, ExcelFile CaseSensitive, System.IO.MemoryStream StreamRevision, FlexCelReport ConnectionMode)
		{
			CaseSensitive.Open(StreamRevision);
			CaseSensitive.ActiveFileName = Sparkplugs;
			TXlsNamedRange nr1 = CaseSensitive.GetNamedRange(TestContext, -1);
			nr1 = DeleteTaskTest(TestContext, CaseSensitive, nr1);

            if (nr1 == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, TestContext);

			this.Commits = TestContext;
			// A report left from an earlier call is released before a new one replaces it.
			if (DefaultSource != null)
			{
                DefaultSource.AddProfileArgs(); 
                DefaultSource.Dispose();
                DefaultSource = null;
			}
			this.DefaultSource = new FlexCelReport(MessageLength, this.Thing, Updates, ConnectionMode);
            this.Prepare3 = SetText(SearchCommands.BeginProperty(this.DefaultSource), nr1, OriginalPath, TestContext);
			
			if (!this.Container)	
			{
				// Preprocessing can replace the stored bytes, and it returns the two lists that
				// Run later passes to ScanSetter.
				this.DefaultSource.BitNotTest(CaseSensitive, ref this.Prepare3, nr1.SheetIndex, ref this.AllowDocking, out this.ByValStr, out this.Magenta);
			}
			
			CaseSensitive.ActiveSheet = nr1.SheetIndex;		


		}

		public static TXlsNamedRange DeleteTaskTest(string TheBool1, ExcelFile FieldHandle, TXlsNamedRange Bibliography)
		{
			// An empty name selects the whole active sheet, from row 1 and column 1 to RowCount
			// and ColCount.
			if (string.IsNullOrEmpty(TheBool1)) return new TXlsNamedRange("", 0, FieldHandle.ActiveSheet, 1, 1, FieldHandle.RowCount, FieldHandle.ColCount, 0, "");		
			return Bibliography;		
		}

        private void ToStreamAsync(Subscribe AmountChanged, string ErrorPrinter, string IsForwarder, AttrRegSym Superposition, int TabCount, FlexCelReport UserService)
		{
			ExcelFile xls = new XlsFile();

            using (MemoryStream TheWorkbench = new MemoryStream(this.AllowDocking))
            {
                TheWorkbench.Position = 0;
                // With TabCount above 1, errors pass through unchanged; otherwise they are
                // rethrown as an include-report error that names Thing.
                if (TabCount > 1)
                {
                    Invariants(AmountChanged, ErrorPrinter, IsForwarder, Superposition, TabCount, xls, TheWorkbench, UserService);
                    return;
                }

                try
                {
                    Invariants(AmountChanged, ErrorPrinter, IsForwarder, Superposition, TabCount, xls, TheWorkbench, UserService);
                }
                catch (Exception ex)
                {
                    FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, this.Thing, ex.Message);
                }
			}
		}

        internal ExcelFile Run()
        {
            // Each call opens a new workbook from the stored bytes, so changes a caller makes
            // never reach later calls.
            ExcelFile xls = new XlsFile();

            using (MemoryStream TheWorkbench = new MemoryStream(this.AllowDocking))
            {
                TheWorkbench.Position = 0;
                try
                {
                    xls.Open(TheWorkbench);
                    if (!string.IsNullOrEmpty(this.Models))
                    {
                        TXlsNamedRange nr1 = xls.GetNamedRange(this.Models, -1);
                        if (nr1 == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, this.Models);
                        if (nr1.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, this.Models);
                        xls.ActiveSheet = nr1.SheetIndex;
                    }

                    // Applies the preprocessing results only when Invariants produced them.
                    if (!this.Container) this.DefaultSource.ScanSetter(xls, this.Prepare3, this.ByValStr, this.Magenta);
                }
                catch (Exception ex)
                {
                    FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, Thing, ex.Message);
                }
                return xls;
            }
        }

        public string Models
        {
            get { return this.Commits; }
            set { this.Commits = value; }
        }

        public ReadOperation Website
        {
            get { return this.NotIntercepted; }
            set { this.NotIntercepted = value; }
        }

        public override string ToString()
        {
            return string.Empty;
        }

        #region FullPath
        internal static byte[] OnFileActivity(GetIncludeEventArgs ViewEngines, ExcelFile ShouldValidate)
        {
            // A relative include name is resolved against the folder of the current workbook's
            // file, and the event args get the combined name; e.g. report.xlsx next to
            // C:\Reports\main.xlsx becomes C:\Reports\report.xlsx. A rooted name or an unparsable
            // base path leaves the name as given.
            string BasePath = ShouldValidate.ActiveFileName;
            try
            {
                if (BasePath.Length > 0) BasePath = System.IO.Path.GetDirectoryName(BasePath);
            }
            catch (ArgumentException)
            {
                BasePath = string.Empty;
            }
            if (System.IO.Path.IsPathRooted(ViewEngines.FileName)) BasePath = string.Empty;
            ViewEngines.FileName = System.IO.Path.Combine(BasePath, ViewEngines.FileName);
            return FlexCel.Core.OAuthStrings.AsBytes(ViewEngines.FileName);   
        }

        #endregion


        public void Dispose()
        {
            // Prepare3 is notified before DefaultSource is disposed, since the call reads FromType
            // from the report.
            if (this.Prepare3 != null) this.Prepare3.SkipAssembly(this.DefaultSource.FromType);
            if (this.DefaultSource != null)
            {
                this.DefaultSource.AddProfileArgs(); 
                this.DefaultSource.Dispose();
            }
            this.DefaultSource = null;

            this.Prepare3 = null;

            GC.SuppressFinalize(this);
        }
    }

}
