/*
 * Keeps a private copy of a workbook's bytes and turns it into a nested report that can be run
 * later. The constructor stores the settings and calls GetQueryString, which opens the bytes in an
 * XlsFile and hands off to TestUnaryMinus. That method locates the named range, or the whole
 * active sheet when no name is given, creates a fresh FlexCelReport in Include and builds
 * DecrementRole; unless GrowAsNeeded is set, it lets Include.PlusEq rewrite Optimize and fill
 * OpenSocial and Registries. Run comes after construction: it reopens Optimize, activates the
 * range's sheet and passes the stored state to Include.UseNamespace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using FlexCel.XlsAdapter;


namespace FlexCel.Report
{
    internal class CloudQueue: IDisposable
    {
        byte[] Optimize;
		FlexCelReport Include;
        string FavIcon;
		PopType FormData;
		string IsRunning;
		bool GrowAsNeeded;

		List<Emitter> OpenSocial;
		List<Emitter> Registries;


        public LogOnModel DecrementRole = null;

		internal CloudQueue(byte[] DataPath, string ValueIUser, PopType IntValue, LogOnModel UpdateObject, string UtcIssued, int FastMod, DepObjFixture ADateTime, string CacheHits, bool WriteWindow, FlexCelReport HandlerDef)
		{
			try
			{
				// The bytes are copied into a new array, so later changes to the caller's array
				// never reach Optimize, which both GetQueryString and Run open.
				Optimize = new byte[DataPath.Length];
				Array.Copy(DataPath, 0, Optimize, 0, Optimize.Length);

                FormData =IntValue;
				IsRunning = UtcIssued;
				GrowAsNeeded = WriteWindow;
                GetQueryString(UpdateObject, ValueIUser, CacheHits, ADateTime, FastMod, HandlerDef);
            }catch
            {
                // If setup fails after Include has been created, Dispose releases it before the
                // original exception is rethrown unchanged.
                Dispose();
                throw;
            }
		}

		private static LogOnModel CopyValues(GuidMapping Ast, TXlsCellRange IsCaptured, LogOnModel FormsAuth, string IntoVariable)
		{
			return new LogOnModel(Ast, null, FormsAuth, IsCaptured, IntoVariable, PopType.FinishButton, false, string.Empty, false){RevisionNumber = true};
		}
	  
		private void TestUnaryMinus(LogOnModel IsDefinition, string IncludeFiles, string Reverse, DepObjFixture GroupKeyword, int InfoMessages, ExcelFile WTimeout, MemoryStream ModFlags, FlexCelReport SpanColor)
		{
			WTimeout.Open(ModFlags);

			WTimeout.ActiveFileName = Reverse;
			TXlsNamedRange r = WTimeout.GetNamedRange(IncludeFiles, -1);
            // TestQuantize swaps in a whole-active-sheet range when the name is null or empty, so
            // only a non-empty name can end in ErrCantFindNamedRange.
            r = TestQuantize(IncludeFiles, WTimeout, r);

			if (r == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, IncludeFiles);
			FavIcon = IncludeFiles;
			// Any earlier nested report is released with TrickyCast1 and Dispose before Include is
			// replaced.
			if (Include != null) 
			{
				Include.TrickyCast1();
				Include.Dispose();
				Include = null;
			}
			Include = new FlexCelReport(InfoMessages, IsRunning, GroupKeyword, SpanColor);

            DecrementRole = CopyValues(GuidMapping.InvokeCompiler(Include), r, IsDefinition, IncludeFiles);

			// PlusEq may replace Optimize through ref, so Run opens the bytes as PlusEq left them.
			// It also fills the two lists that Run hands to UseNamespace; with GrowAsNeeded set,
			// both lists stay null and Run skips that call.
			if (!GrowAsNeeded)Include.PlusEq(WTimeout, ref DecrementRole, r.SheetIndex, ref Optimize, out OpenSocial, out Registries);
			
			WTimeout.ActiveSheet = r.SheetIndex;
		}

        public static TXlsNamedRange TestQuantize(string AcceptUrl, ExcelFile ModifierTokens, TXlsNamedRange SecureTcpPort)
        {
			// Example: with an empty name, active sheet 2, RowCount 100 and ColCount 10, the
			// result spans row 1, column 1 to row 100, column 10 on sheet 2. A non-empty name
			// returns the given range as it is, even null.
			if (AcceptUrl == null || AcceptUrl.Length == 0) return new TXlsNamedRange(string.Empty, 0, ModifierTokens.ActiveSheet, 1, 1, ModifierTokens.RowCount, ModifierTokens.ColCount, 0, string.Empty);

			return SecureTcpPort;
        }
	
		private void GetQueryString(LogOnModel DatabaseSchema, string Endpoints, string NumberOfHits, DepObjFixture OhlohProject, int BrushWidth, FlexCelReport SomeProp)
		{
			ExcelFile WTimeout = new XlsFile();
            using (var ModFlags = new MemoryStream(Optimize))
            {
                ModFlags.Position = 0;
			// When the integer is above 1, exceptions from TestUnaryMinus propagate as they are;
			// otherwise they are rethrown with ErrOnIncludeReport, the IsRunning text and the
			// original message.
			if (BrushWidth > 1)
			{
                TestUnaryMinus(DatabaseSchema, Endpoints, NumberOfHits, OhlohProject, BrushWidth, WTimeout, ModFlags, SomeProp);
			}
			else
			{
				try
				{
                    TestUnaryMinus(DatabaseSchema, Endpoints, NumberOfHits, OhlohProject, BrushWidth, WTimeout, ModFlags, SomeProp);
				}
				catch(Exception ex)
				{
					FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, IsRunning, ex.Message);
				}
			}
            }
		}

		/// <summary>
		/// Each call opens a new XlsFile from Optimize, so every caller gets its own workbook to
		/// change. Any failure is rethrown with ErrOnIncludeReport.
		/// </summary>
		internal ExcelFile Run()
		{
			ExcelFile WTimeout = new XlsFile();
            using (var ModFlags = new MemoryStream(Optimize))
            {
                ModFlags.Position = 0;               

                try
                {
                    WTimeout.Open(ModFlags);
                    // An empty Detector keeps whatever sheet was active on opening; otherwise the
                    // range must exist and have a SheetIndex of at least 1.
                    if (!string.IsNullOrEmpty(Detector))
                    {
                        TXlsNamedRange r = WTimeout.GetNamedRange(Detector, -1);
                        if (r == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, Detector);
                        if (r.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, Detector);

                        WTimeout.ActiveSheet = r.SheetIndex;
                    }

                    if (!GrowAsNeeded) Include.UseNamespace(WTimeout, DecrementRole, OpenSocial, Registries);
                }
                catch (Exception ex)
                {
                    FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, IsRunning, ex.Message);
                }
            }
		    return WTimeout;
		}


        public string Detector
		{
			get
			{
				return FavIcon;
			}
			set
			{
				FavIcon = value;
			}
		}

        public PopType ThisParam
		{
			get
			{
				return FormData;
			}
			set
			{
				FormData = value;
			}
		}
		
        public override string ToString()
        {
			return string.Empty;
        }

        /// <summary>
        /// Resolves the requested file against the directory of the active workbook, writes the
        /// combined name back into the event arguments and loads the bytes with
        /// CountDownLatch.ForJob. Example: ActiveFileName dir\main.xls with FileName sub\part.xls
        /// gives dir\sub\part.xls. A rooted FileName or an empty ActiveFileName leaves FileName as
        /// it was.
        /// </summary>
        internal static byte[] EvaluateTest(GetIncludeEventArgs CurrentLocale, ExcelFile InnerValidator)
		{
			string path = InnerValidator.ActiveFileName;
			try
			{
				if (path.Length > 0) path = Path.GetDirectoryName(path);
			}
			catch (ArgumentException)
			{
				path = string.Empty;
			}

            if (Path.IsPathRooted(CurrentLocale.FileName)) path = string.Empty;

			CurrentLocale.FileName = Path.Combine(path, CurrentLocale.FileName);
			return CountDownLatch.ForJob(CurrentLocale.FileName);
		}

	
        public void Dispose()
        {
            // This reads Include.WwwForm, so it has to run before Include is disposed and cleared
            // below.
            if (DecrementRole != null) DecrementRole.IsClass(Include.WwwForm);

            if (Include != null)
            {
                Include.TrickyCast1();
                Include.Dispose();
            }
            Include = null;
            DecrementRole = null;
            GC.SuppressFinalize(this);
        }
    }
}
