/*
 * Loads an included report template from a private copy of its bytes and prepares it once, then
 * hands out freshly opened copies on demand. The constructor opens the bytes, finds the named
 * range, wraps it in a Driver and creates a nested FlexCelReport. Unless IteratorBody is set, that
 * report fills ChildBody and LastQpcValue through GetSlug, and StringTest later passes them to
 * TestCeil on each reopened copy. Dispose releases the Driver and the nested report, and the
 * constructor calls it when setup fails. PreOrder reads an include file resolved against the
 * current file's folder.
 */
using System;
using System.IO;
using FlexCel.Core ;

namespace FlexCel.Report
{
	#region IExcelTemplateFactory
	/// <summary>
	/// Allows to create an <see cref="ExcelFile"/> from a template.
	/// </summary>
	/// <remarks>
	/// <para>Internal class. Normally you don't need to create instances of this class, as
	/// they are created automatically by the report engine, when you do an include.</para>
	/// </remarks>
	internal class EngineFactory : IDisposable
	{
		/// <summary>
		/// Template bytes; GetSlug receives this by ref during setup, and StringTest reopens
		/// whatever it holds afterwards.
		/// </summary>
		private byte[] Plugin;

		private string CbRange;
		private ComposedCast Server;
		private Driver InlineMethod; 
		private string Unlimited;
		private bool IteratorBody;

		private System.Collections.Generic.List<CV_modifier> ChildBody;
		private System.Collections.Generic.List<CV_modifier> LastQpcValue;

		private FlexCelReport AssemblyLinked;

		#region Constructors
		internal EngineFactory(byte[] StartupRouter, string DocumentLocation, ComposedCast EmptyValueBehaviourSpecified, Driver UserData, string DocumentName, int DocumentsCount, WithEnums FilterRoot, string DefaultFormat, bool BuildContentTypes, FlexCelReport SettingsWrapperSingleton1)
		{
			try 
			{
				// Copying keeps later changes to the caller's array from reaching the stored
				// template.
				Plugin = new byte[StartupRouter.Length];
				Array.Copy(StartupRouter, 0, Plugin, 0, Plugin.Length);
				this.Server = EmptyValueBehaviourSpecified;
				CbRange = DocumentName;
				IteratorBody = BuildContentTypes;

				Initialize(UserData, DocumentLocation, DefaultFormat, FilterRoot, DocumentsCount, SettingsWrapperSingleton1);
			}
			catch
			{
				// Null checks in Dispose let it release whatever Initialize managed to create
				// before the failure; the original exception is then rethrown.
				Dispose();
				throw;
			}
		}

		private static Driver CreateFake(TXlsCellRange firstCell, Driver userData, string DocumentLocation)
		{
			return new Driver(null, userData, firstCell, DocumentLocation, ComposedCast.JsClustered, false, string.Empty, false);
		}

		private void OnProgramExit(Driver UserData, string DocumentLocation, string DefaultFormat, WithEnums FilterRoot, int DocumentsCount, ExcelFile xls, MemoryStream ms, FlexCelReport SettingsWrapperSingleton1)
		{
			// Opens from the start of the stream, because Initialize sets Position to 0 before
			// this call.
			xls.Open(ms);
			xls.ActiveFileName = DefaultFormat;

			TXlsNamedRange Range = xls.GetNamedRange(DocumentLocation, -1);
			// An unknown range name stops setup here, before any Driver or nested report exists.
			if (Range == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, DocumentLocation);

			Unlimited = DocumentLocation;
			InlineMethod = CreateFake(Range, UserData, DocumentLocation);
			AssemblyLinked = new FlexCelReport(DocumentsCount, CbRange, FilterRoot, SettingsWrapperSingleton1);

			// With IteratorBody set, nothing is precomputed, ChildBody and LastQpcValue stay
			// unset, and StringTest skips TestCeil as well.
			if (!IteratorBody)
			{
				AssemblyLinked.GetSlug(xls, ref InlineMethod, Range.SheetIndex, ref Plugin, out ChildBody, out LastQpcValue);
			}

			xls.ActiveSheet = Range.SheetIndex;
		}

		private void Initialize(Driver UserData, string DocumentLocation, string DefaultFormat, WithEnums FilterRoot, int DocumentsCount, FlexCelReport SettingsWrapperSingleton1)
		{
			using (MemoryStream ms = new MemoryStream(Plugin))
			{
				ExcelFile xls = new FlexCel.XlsAdapter.XlsFile();
				ms.Position = 0;

				// With more than one document, errors propagate unchanged; with one, they are
				// rethrown as ErrOnIncludeReport carrying CbRange, the document name, and the
				// original message.
				if (DocumentsCount > 1) 
				{
					OnProgramExit(UserData, DocumentLocation, DefaultFormat, FilterRoot, DocumentsCount, xls, ms, SettingsWrapperSingleton1);
				}
				else
				{
					try
					{
						OnProgramExit(UserData, DocumentLocation, DefaultFormat, FilterRoot, DocumentsCount, xls, ms, SettingsWrapperSingleton1);
					}
					catch (Exception ex) //if an error happens with the table, include it in the exception chain.
					{
						FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, CbRange, ex.Message);
					}
				}
			}
		}

		/// <summary>
		/// An opened instance of the template.
		/// </summary>
		internal ExcelFile StringTest()
		{
            // Every call builds a new workbook from the stored bytes, so changes the caller makes
            // to one result do not show up in later calls.
            ExcelFile xls = new FlexCel.XlsAdapter.XlsFile();

			using (MemoryStream ms = new MemoryStream(Plugin))
			{
    			ms.Position = 0;
            
				try
				{
					xls.Open(ms);
					xls.ActiveSheet = xls.ActiveSheet; //To activate the active sheet.

					if (!IteratorBody)
					{					
						AssemblyLinked.TestCeil(xls, InlineMethod, ChildBody, LastQpcValue);
					}
				}
				catch (Exception ex) //if an error happens with the table, include it in the exception chain.
				{
					FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, CbRange, ex.Message);
				}
			}

            return xls;


		}
		#endregion
		
		#region Properties

		/// <summary>
		/// Name of the range looked up during setup; ArraySeq_sbyte reads it to find the same range
		/// in each opened copy.
		/// </summary>
		public string BlobEndpoint
		{
			get { return Unlimited; }
			set { Unlimited = value; }
		}

		public ComposedCast NotOrdered
		{
			get { return Server; }
			set { Server = value; }
		}

		#endregion

        public override string ToString()
        {
            return string.Empty;
        }

		 /// <summary>
		 /// Example: ActiveFileName "C:\rep\main.xlsx" and FileName "sub.xlsx" resolve to
		 /// "C:\rep\sub.xlsx", while a rooted FileName is kept as given. The resolved path is
		 /// written back into CommitPosition.FileName before the whole file is read into the
		 /// returned array.
		 /// </summary>
		 internal static byte[] PreOrder(GetIncludeEventArgs CommitPosition, ExcelFile Trigger)
         {
             string spath = Trigger.ActiveFileName;
             try
             {
                 if (spath.Length > 0)
                 {
                     string dir = Path.GetDirectoryName(spath);
                     // An active file name with no directory part gives an empty prefix, so the
                     // include name stays relative to the process's current directory.
                     spath = string.IsNullOrEmpty(dir) ? string.Empty : dir + Path.DirectorySeparatorChar;
                 }
             }
             catch (ArgumentException) {spath = string.Empty; } //Activefilename is a stream.

             // Checked after the prefix is built, so a rooted name discards it even when the
             // active file has a folder.
             if (Path.IsPathRooted(CommitPosition.FileName)) spath = string.Empty;
             CommitPosition.FileName = spath + CommitPosition.FileName;

             // FileShare.ReadWrite lets the file be opened even while another handle has it open
             // for writing.
             using (FileStream fs = new FileStream(CommitPosition.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
             {
                 byte[] ret = new byte[fs.Length];
                 NancyViewData.WriteNull(fs, ret, 0, ret.Length);
                 return ret;
             }
         }

		#region IDisposable Members

		/// <summary>
		/// Fields are cleared after release, so a second call only repeats SuppressFinalize.
		/// </summary>
		public void Dispose()
		{
			if (InlineMethod != null) InlineMethod.Dispose();
			if (AssemblyLinked != null)
			{
				AssemblyLinked.AddAssemblies();
				((IDisposable)AssemblyLinked).Dispose();
			}
			AssemblyLinked = null;
			InlineMethod = null;

			GC.SuppressFinalize(this);
		}

		#endregion
	}

	#endregion

}
