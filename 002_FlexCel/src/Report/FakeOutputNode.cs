using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Holds the table of a data source, filtered or made distinct as requested.
    /// </summary>
    internal class FakeOutputNode
	{
        private VirtualDataTable fieldRow;
        private string fieldColumn;
        private bool fieldDisposeTable;
        private bool fieldKey;
        private GuidConverter fieldFilterEvaluator;

        /// <summary>
		/// Constructor of the data source.
		/// </summary>
		/// <param name="tableName">The name given to the filtered table.</param>
		/// <param name="unfiltered">The table before filtering.</param>
		/// <param name="filterText">The filter to apply, or a Distinct(...) expression. Can be null.</param>
		/// <param name="name">Name stored when the filter is not a Distinct expression.</param>
		/// <param name="distinctName">Name stored when the filter is a Distinct expression.</param>
		/// <param name="disposeTable">True if this object owns the unfiltered table.</param>
		/// <param name="keyFlag">Value returned by ByteArray.</param>
		/// <param name="filterEvaluator">Passed to the tables created from this source.</param>

		internal FakeOutputNode(string tableName, VirtualDataTable unfiltered, string filterText, string name, string distinctName, 
            bool disposeTable, 
            bool keyFlag, GuidConverter filterEvaluator)
        {
			bool isDistinct;
			// This may replace the table and take ownership of it, so fieldRow and
			// fieldDisposeTable must be read after this call.
			SetReadRoles(ref unfiltered, filterText, ref disposeTable, tableName, out isDistinct);
			fieldRow = unfiltered;
			fieldColumn = isDistinct ? distinctName : name;
			fieldDisposeTable = disposeTable;
			fieldKey = keyFlag;
            fieldFilterEvaluator = filterEvaluator;
        }

		/// <summary>
		/// Returns the SparkleFolder for this data source, using a table provided by the node or one of its parents when there is one.
		/// </summary>
		internal SparkleFolder GetNextToken(HostControl RemainingSeats, HttpSendPart ThreadPoolSize, HttpSendPart BackgroundFill)
        {		
			// The nearest node, walking from this node up through its parents, that supplies a
			// table for this name wins; without one the stored table is used.
			VirtualDataTable t = DumpObject(RemainingSeats, UpdateUrl, fieldRow);			
			return new SparkleFolder(t.TableName, t, ThreadPoolSize, BackgroundFill, RemainingSeats, fieldColumn, fieldFilterEvaluator);
		}
		
		internal static VirtualDataTable DumpObject(HostControl ProcessableFunctions, string Target, VirtualDataTable Pseudonym)
		{
			for (HostControl h = ProcessableFunctions; h != null; h = h.ResizePalette)
			{
				if (h.HandlerFactory != null)
				{
					var ds = h.HandlerFactory.WithState(Target, Pseudonym);
					if (ds != null) return ds;
				}
			}

			return Pseudonym;
		}

		internal string BookPrice { get {return fieldColumn;} }
		/// <summary>
		/// The name of the underlying table.
		/// </summary>
		public string UpdateUrl { get {return fieldRow.TableName;} }
		/// <summary>
		/// The underlying table.
		/// </summary>
		public VirtualDataTable PhysicalPath
        {
			get { return fieldRow;}
			set {fieldRow = value;}			
		}

		/// <summary>
		/// Applies the filter or the Distinct expression to the table.
		/// </summary>
		private static void SetReadRoles(ref VirtualDataTable t, string Roles, ref bool dispose, string columnName, out bool keyFilter)
		{
			keyFilter = false;
			if (Roles != null) Roles = Roles.Trim();

			if (string.IsNullOrEmpty(Roles))
			{
				// With no filter, a copy is still made when the table name differs from the
				// requested name, so the source always carries that name.
				if (t.TableName != columnName)
				{
					var temp = t.FilterData(columnName, null);
					// The old table is disposed only if it was owned; the new table is always
					// owned.
					if (t != null && dispose) t.Dispose();
					t = temp;
					dispose = true;
				}
				return;
			}

			string test = ReportTag.ConfigTag(ConfigTagEnum.Distinct);
			int indexOfFunction = Roles.IndexOf(ReportTag.StrOpenParen);
			// The word before the parenthesis must match the Distinct tag, ignoring case; any
			// other text is used as a plain filter.
			if (indexOfFunction > 2 &&
				string.Equals(Roles.Substring(0, indexOfFunction).Trim(),
					test, System.StringComparison.OrdinalIgnoreCase))
			{
				// A Distinct expression must end with a closing parenthesis, otherwise an error is
				// thrown.
				if (Roles[Roles.Length-1] != ReportTag.StrCloseParen)
					FlxMessages.ThrowException(FlxErr.ErrInvalidFilterParen, Roles);

				// The text between the outer parentheses is the list of column names.
				var temp = t.GetDistinct(columnName, GetColumnIndexes(t, Roles.Substring(indexOfFunction + 1, Roles.Length - indexOfFunction - 2)));
				if (t != null && dispose) t.Dispose();
				t = temp;
				dispose = true;
                // keyFilter reports whether a Distinct expression was applied, which selects the
                // distinct name over the plain name.
                keyFilter = true;
            
				return;
			}

			var temp2 = t.FilterData(columnName, Roles);
			if (t != null && dispose) t.Dispose();
			t = temp2;
			dispose = true;
		}

        private static int[] GetColumnIndexes(VirtualDataTable threadStack, string syncFolders)
        {
            if (syncFolders.Trim().Length == 0)
                FlxMessages.ThrowException(FlxErr.ErrInvalidDistinctParams);

            int parenPos = 0;
            int cols = 0;
            
            do
            {
                // The first pass counts delimiters; n delimiters give n + 1 column names.
                parenPos = syncFolders.IndexOf(ReportTag.ParamDelim, parenPos);
                // A delimiter at position 0 stops the count, so a leading delimiter is not
                // counted.
                if (parenPos > 0)
                {
                    cols++;
                    parenPos++;
                }
            }
            while (parenPos > 0);

            parenPos = 0;
            int startIndex = 0;

            int[] ret = new int[cols + 1];

            for (int i = 0; i < cols; i++)
            {
                parenPos = syncFolders.IndexOf(ReportTag.ParamDelim, startIndex);
                // Every name is trimmed, and a name that is not found throws an error that names
                // the column and the table.
                ret[i] = threadStack.GetColumn(syncFolders.Substring(startIndex, parenPos - startIndex).Trim());
                if (ret[i] < 0)
                    FlxMessages.ThrowException(FlxErr.ErrColumNotFound, syncFolders.Substring(startIndex, parenPos - startIndex).Trim(), threadStack.TableName);

                if (i < cols) startIndex = parenPos + 1;
            }
            // The text after the last delimiter is the final column.
            ret[cols] = threadStack.GetColumn(syncFolders.Substring(startIndex).Trim());
            if (ret[cols] < 0)
                FlxMessages.ThrowException(FlxErr.ErrColumNotFound, syncFolders.Substring(startIndex).Trim(), threadStack.TableName);
            return ret;
        }

        
		public void ProcessBuffers() 
		{			
			// The table is released only if owned, but the reference is cleared either way.
			if (fieldRow != null && fieldDisposeTable) fieldRow.Dispose();
			fieldRow = null;
			
		}

		public bool ByteArray {get { return fieldKey;}}

        /// <summary>
        /// True if this object owns the table and disposes it.
        /// </summary>
        public bool ConfigManager {get {return fieldDisposeTable;}}
    }  
}
