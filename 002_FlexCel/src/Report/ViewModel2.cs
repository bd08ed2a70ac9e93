/*
 * Prepares the dataset a report band reads from. The constructor filters the requested dataset, or
 * takes a distinct set of its rows, and records whether the result is owned by this object and
 * must later be disposed. Test2x2x1 then looks the dataset up by name through the chain of
 * enclosing People scopes, falling back to the stored one, and wraps it with the chosen macro name
 * and debug file. SetScriptSite releases the dataset.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ViewModel2
	{
		/// <summary>
		/// Current dataset
		/// </summary>
		private VirtualDataTable CurrentDataset;

        private string VersionMacro;

		private bool PlainName;
		private bool DefaultTemplate;

		/// <summary>
		/// Debug file
		/// </summary>
		private MonoSymbolFile EnableDebugMode;

		internal ViewModel2(string RangeToPrint, VirtualDataTable RequestedDataset, string HideForm, string DefaultMacroToUse, string DefaultDatasetToUse, 
			bool UserSelectedRange, bool UserSelectedDataset, MonoSymbolFile DebugFile)
		{
			bool DatasetFound;
			TryParse(ref RequestedDataset, HideForm, ref UserSelectedRange, RangeToPrint, out DatasetFound);

			CurrentDataset = RequestedDataset;
			// DefaultDatasetToUse is chosen only when TryParse took the distinct branch; no filter
			// or a plain filter gives DefaultMacroToUse.
			VersionMacro = DatasetFound?DefaultDatasetToUse:DefaultMacroToUse;
			// TryParse sets UserSelectedRange to true whenever it builds a new dataset, so
			// PlainName marks a dataset this object owns and must dispose.
			PlainName = UserSelectedRange;
			DefaultTemplate = UserSelectedDataset;
			EnableDebugMode = DebugFile;
		}

		internal LinqToMongo Test2x2x1(People Worksheets, ExecuteMethod GoToHomepage, ExecuteMethod ShowLabel)
		{
			// The search uses the current table name, so when no scope supplies a dataset by that
			// name, CurrentDataset itself is used.
			VirtualDataTable Result = WriteOpCode(Worksheets, GetMethod, CurrentDataset);			
			LinqToMongo PropertyValue =  new LinqToMongo(Result.TableName, Result, GoToHomepage, ShowLabel, Worksheets, VersionMacro, EnableDebugMode);
			
			return PropertyValue;
		}
		
		/// <summary>
		/// Chooses the dataset that matches the given name in the enclosing scopes. If none is found, returns defaultDataset.
		/// </summary>
		internal static VirtualDataTable WriteOpCode(People Context, string CloseConnectionWhenAllDataReaderRead, VirtualDataTable defaultDataset)
		{
			// Walks outward through CurrentLayer links; the first scope whose OptionIndex returns
			// a non-null dataset wins, so inner scopes take precedence over outer ones.
			People Sibling = Context;
			while (Sibling != null)
			{
				if (Sibling.OptionIndex != null)
				{
					VirtualDataTable VirtualDataset = Sibling.OptionIndex.CleanName(CloseConnectionWhenAllDataReaderRead, defaultDataset);
					if (VirtualDataset != null) return VirtualDataset;
				}
                Sibling = Sibling.CurrentLayer;
			}

			return defaultDataset;
		}

		internal string OpenRecent
		{
			get
			{
				return VersionMacro;
			}
		}


		public string GetMethod
		{
			get
			{
				return CurrentDataset.TableName;
			}
		}

		public VirtualDataTable IsOnce
		{
			get
			{
				return this.CurrentDataset;
			}
			set
			{
				this.CurrentDataset = value;
			}
		}

		private static void TryParse(ref VirtualDataTable ParentDataset, string ForFilterToUse, ref bool AmbientFactoryEventSender, string DefaultForFilterToUse, out bool DataFileFound)
		{
			DataFileFound = false;
			if (ForFilterToUse != null) ForFilterToUse = ForFilterToUse.Trim();

			// A blank filter only renames: FilterData is called with a null filter when the table
			// name differs from DefaultForFilterToUse; if the names already match, the dataset and
			// flag are left untouched.
			if (string.IsNullOrEmpty(ForFilterToUse))
			{
				if (ParentDataset.TableName != DefaultForFilterToUse)
				{
					VirtualDataTable temp = ParentDataset.FilterData(DefaultForFilterToUse, null);
					// The old dataset is disposed only if it was owned; the new one is always
					// owned, so the flag is then set.
					if (ParentDataset != null && AmbientFactoryEventSender == true) ParentDataset.Dispose();
					ParentDataset = temp;
					AmbientFactoryEventSender = true;
				}
				return;
			}

			int DistinctIndex = ForFilterToUse.IndexOf(ReportTag.StrOpenParen);
		    // The text before the first open paren, trimmed and compared with case ignored, must
		    // equal the distinct tag; the paren must also sit past index 2.
		    if (DistinctIndex > 2 && String.Equals(ForFilterToUse.Substring(0, DistinctIndex).Trim(), ReportTag.ConfigTag(ConfigTagEnum.Distinct), StringComparison.OrdinalIgnoreCase))
			{
				if (ForFilterToUse[ForFilterToUse.Length - 1] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrInvalidFilterParen, ForFilterToUse);
				// The text between the first open paren and the last character, which must be the
				// close paren, is the column list passed to GrabChunk.
				VirtualDataTable temp = ParentDataset.GetDistinct(DefaultForFilterToUse, GrabChunk(ParentDataset, ForFilterToUse.Substring(DistinctIndex + 1, ForFilterToUse.Length - DistinctIndex - 2)));
				if (ParentDataset != null && AmbientFactoryEventSender == true) ParentDataset.Dispose();
				ParentDataset = temp;
				AmbientFactoryEventSender = true;
				DataFileFound = true;
			}
			else
			{
				VirtualDataTable temp = ParentDataset.FilterData(DefaultForFilterToUse, ForFilterToUse);
				if (ParentDataset != null && AmbientFactoryEventSender == true) ParentDataset.Dispose();
				ParentDataset = temp;
				AmbientFactoryEventSender = true;
			}
		}

		private static int[] GrabChunk(VirtualDataTable currentSource, string SearchFor)
		{
			// Throws on an empty list. The first loop counts ParamDelim occurrences to size the
			// array; the second resolves each delimited name, trimmed, to a column index, and the
			// text after the last delimiter fills the final slot. For example, three names
			// separated by two delimiters give an array of three indexes; an unknown name throws.
			if (SearchFor.Trim().Length == 0) FlxMessages.ThrowException(FlxErr.ErrInvalidDistinctParams);
			int pos = 0;
			int MaxParams = 0;
			do
			{
				pos = SearchFor.IndexOf(ReportTag.ParamDelim, pos);
				if (pos > 0) 
				{
					MaxParams++;
					pos++;
				}
			}
			while (pos > 0);

			pos = 0;

			int param = 0;
			int[] Ids = new int[MaxParams + 1];
			for (int byteCount = 0; byteCount < MaxParams; byteCount++)
			{
				pos = SearchFor.IndexOf(ReportTag.ParamDelim, param);
				Ids[byteCount] = currentSource.GetColumn(SearchFor.Substring(param, pos - param).Trim());
				if (Ids[byteCount] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, SearchFor.Substring(param, pos - param).Trim(), currentSource.TableName);
				if (byteCount < MaxParams) param = pos + 1;
			}

			Ids[MaxParams] = currentSource.GetColumn(SearchFor.Substring(param).Trim());
			if (Ids[MaxParams] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, SearchFor.Substring(param).Trim(), currentSource.TableName);

			return Ids;
		}

		public void SetScriptSite()
		{
			// Disposes only an owned dataset, but clears the reference either way, so GetMethod
			// and Test2x2x1 need a dataset and must not be called afterwards.
			if (CurrentDataset != null && PlainName)
				CurrentDataset.Dispose();

			CurrentDataset = null;
		}

		public bool InitCount
		{
			get
			{
				return DefaultTemplate;
			}
		}

		public bool AppDomainID
		{
			get
			{
				return PlainName;
			}
		}
	}
}
