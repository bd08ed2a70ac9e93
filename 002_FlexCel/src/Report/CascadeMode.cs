/*
 * Prepares and runs an included sub-report. The constructor copies the template bytes and opens
 * them once to find the target range. It then builds a nested FlexCelReport and a root
 * MsfDirectory for that range, and, unless aDoneAutofilters is set, lets the nested report
 * preprocess the template, which may replace the buffer. Run later reopens the buffer in a fresh
 * XlsFile, selects the range's sheet and hands it to the nested report. Dispose releases the root
 * directory through the nested report before flushing and disposing that report.
 */
using System;

#pragma warning disable 1591

namespace FlexCel.Report
{
	/// <summary>
	/// Loops a table an applies it to a template.
	/// </summary>
	internal class CascadeMode: IDisposable
	{
		#region Private Fields
		/// <summary>
		/// This is the instance's own template copy. WriteUndefined receives it by ref, and Run
		/// opens whatever it holds at that point.
		/// </summary>
		private byte[] pBlob;
		string aPocoChild;
		TFChunk aKeyDown;
		MsfDirectory aKeyPress;
		string aTag;
		bool aDoneAutofilters;
		System.Collections.Generic.List<GridFile> aHELP;
		System.Collections.Generic.List<GridFile> aLinks;
		FlexCelReport aIpJson;

		#endregion Private Fields

		#region Constructors

		internal CascadeMode(byte[] aXls, string aRegionName, TFChunk aAutoFill, MsfDirectory aRange, string aPocoChild, int aCalcStackSize, SubItemDto aValidateErrors, string aMode, bool aLoadAutofilters, FlexCelReport aLoadParent)
		{
			try
			{
				pBlob = new byte[aXls.Length];
				// Copying keeps the caller's array apart from any change later made through the
				// ref parameter.
				Array.Copy(aXls, 0, pBlob, 0, pBlob.Length);
				aKeyDown = aAutoFill;
				this.aPocoChild = aPocoChild;
				aDoneAutofilters = aLoadAutofilters;

				DisplayName(aRange, aRegionName, aMode, aValidateErrors, aCalcStackSize, aLoadParent);
			}
			catch
			{
				// Dispose null-checks every field it touches, so it can run on a partly built
				// object before the exception is rethrown.
				Dispose();
				throw;
			}
		}

		private static MsfDirectory EvaluateLocation(ConfigA aRegions, TXlsCellRange aOriginalRange, MsfDirectory aParentRange, string aOriginalRangeName)
		{
			// The root directory has no data and uses aParentRange as both parent and oldest. Its
			// constructor adds it to aRegions.
			return new MsfDirectory(aRegions, null, aParentRange, aOriginalRange, aOriginalRangeName, TFChunk.Wrapped, false, string.Empty, false) {BInheritHandle = true};
		}

		private void EnableLogging(MsfDirectory aLocalInfo, string aRegionName, string aMode, SubItemDto aValidateErrors, int aCalcStackSize, FlexCel.Core.ExcelFile aFile, System.IO.MemoryStream aStream, FlexCelReport aLoadParent)
		{
			aFile.Open(aStream);
			aFile.ActiveFileName = aMode;

			TXlsNamedRange ChildRange = aFile.GetNamedRange(aRegionName, -1);
			// An empty region name is replaced by a range covering the whole active sheet, from
			// row 1, column 1 to RowCount and ColCount.
			ChildRange = EmitArrayNew(aRegionName, aFile, ChildRange);

			if (ChildRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, aRegionName);
			aTag = aRegionName;


			aIpJson = new FlexCelReport(aCalcStackSize, aPocoChild, aValidateErrors, aLoadParent);
			aKeyPress = EvaluateLocation(ConfigA.UpgradeModes(aIpJson), ChildRange, aLocalInfo, aRegionName);

            // Preprocessing may rewrite pBlob and fills aHELP and aLinks, which Run passes on to
            // GetCompletions.
            if (!aDoneAutofilters) aIpJson.WriteUndefined(aFile, ref aKeyPress, ChildRange.SheetIndex, ref pBlob, out aHELP, out aLinks);
			
			
			aFile.ActiveSheet = ChildRange.SheetIndex;
		}

		public static TXlsNamedRange EmitArrayNew(string aRegionName, FlexCel.Core.ExcelFile aFile, TXlsNamedRange aChildRange1)
		{
			if (string.IsNullOrEmpty(aRegionName))
			{
				return new TXlsNamedRange("", 0, aFile.ActiveSheet, 1, 1, aFile.RowCount, aFile.ColCount, 0, "");
			}
			return aChildRange1;
		}

		private void DisplayName(MsfDirectory aLine, string aRegionName, string aMode, SubItemDto aValidateErrors, int aCalcStackSize, FlexCelReport aLoadParent)
		{
			FlexCel.Core.ExcelFile aFile = new FlexCel.XlsAdapter.XlsFile();

			using (System.IO.MemoryStream aStream = new System.IO.MemoryStream(pBlob))
			{
				aStream.Position = 0;
				// When aCalcStackSize is above 1, errors propagate unchanged. Otherwise they are
				// rewrapped as ErrOnIncludeReport carrying aPocoChild and the original message.
				if (aCalcStackSize > 1)
				{
					EnableLogging(aLine, aRegionName, aMode, aValidateErrors, aCalcStackSize, aFile, aStream, aLoadParent);
				}
				else
				{
					try
					{
						EnableLogging(aLine, aRegionName, aMode, aValidateErrors, aCalcStackSize, aFile, aStream, aLoadParent);
					}
					catch (Exception ex)
					{
						FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, aPocoChild, ex.Message);
					}
				}
			}
		}

		#endregion Constructors

		#region Methods

		internal FlexCel.Core.ExcelFile Run()
		{
			FlexCel.Core.ExcelFile aFile = new FlexCel.XlsAdapter.XlsFile();

			using (System.IO.MemoryStream aStream = new System.IO.MemoryStream(pBlob))
			{
				aStream.Position = 0;
				try
				{
					aFile.Open(aStream);
					// The range is looked up again because this is a new XlsFile opened from the
					// possibly rewritten buffer. With an empty name, the sheet that is active
					// after Open is kept.
					if (!string.IsNullOrEmpty(LongCaption))
					{
						TXlsNamedRange ChildRange = aFile.GetNamedRange(LongCaption, -1);
						if (ChildRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, LongCaption);
						if (ChildRange.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, LongCaption);
						aFile.ActiveSheet = ChildRange.SheetIndex;
					}

					if (!aDoneAutofilters) aIpJson.GetCompletions(aFile, aKeyPress, aHELP, aLinks); 
					
				}
				catch (Exception ex)
				{
					FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, aPocoChild, ex.Message);
				}
			}
			return aFile;
		}

		#endregion Methods

		#region IDisposable Members
		public string LongCaption
		{
			get {return aTag;}
			set{aTag = value;}
		}

		public TFChunk WrappedTarget
		{
			get
			{
				return aKeyDown;
			}
			set
			{
				aKeyDown = value;
			}
		}

		public override string ToString()
		{
			return string.Empty;
		}

		internal static byte[] IsBaseClass(GetIncludeEventArgs OpenMethods, FlexCel.Core.ExcelFile ViewDispatcher)
		{
			// Resolves the include file name against the folder of the active file, writes it back
			// into the event args, and then loads its bytes. For example, active file
			// C:\Reports\main.xlsx with FileName sub.xlsx gives C:\Reports\sub.xlsx.
			string aRootUri = ViewDispatcher.ActiveFileName;
            try
            {
                if (aRootUri.Length > 0) aRootUri = System.IO.Path.GetDirectoryName(aRootUri);
				
            }
            catch (ArgumentException)
            {
                // A path that GetDirectoryName rejects leaves the name relative to nothing.
                aRootUri = string.Empty;
            }

			if (System.IO.Path.IsPathRooted(OpenMethods.FileName)) aRootUri = string.Empty;
			OpenMethods.FileName = System.IO.Path.Combine(aRootUri, OpenMethods.FileName);

            return FlexCel.Core.ETagRequest.CheckContext(OpenMethods.FileName);
		}

		public void Dispose()
		{
			// The root directory is released first because CustomEvent is given the nested
			// report's Field2. Both fields are then nulled, so a second Dispose releases nothing
			// more.
			if (aKeyPress != null) aKeyPress.CustomEvent(aIpJson.Field2);
			if (aIpJson != null)
			{
				aIpJson.DoFlush();
				((IDisposable)aIpJson).Dispose();
			}
			aIpJson = null;
			aKeyPress = null;
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
#pragma warning restore 1591
