/*
 * Data source for one named table. The constructor runs the filter through ApplyFilter, which may
 * swap in a filtered, renamed or DISTINCT copy of the data and reports whether this object now
 * owns it. ReadSByte disposes the data only when it is owned. GetPrefixes builds an IdMap2 after
 * giving the loops up the chain a chance to supply a replacement table, and MyArray reads Counter8
 * and DocComment to decide when to release it.
 */
#region Using directives

using System;

using FlexCel.Core;

#endregion
namespace FlexCel.Report {
#region SubDictionary
	/// <summary>
	/// Holds information related to a master/detail relation.
	/// </summary>
	internal class SubDictionary
	{
        internal SubDictionary(string tableName, VirtualDataTable dataSource, string filter, string sort, string distinct, bool suppressDuplicates, bool resync, ComLogManager log)
        {
            bool canHaveRepeatedRows;
            ApplyFilter(ref dataSource, filter, ref suppressDuplicates, tableName, out canHaveRepeatedRows);
            this.dataSource = dataSource;
            // The distinct string is kept only when a DISTINCT filter was applied; otherwise the
            // sort string is stored here. The ownership flag returned by ApplyFilter is stored in
            // canHaveRepeatedRows.
            this.distinct = canHaveRepeatedRows? distinct: sort;
            this.canHaveRepeatedRows = suppressDuplicates;
            this.hasResync = resync;
            this.log = log;
        }

        internal IdMap2 GetPrefixes(LastfmBase loop, FirstChrome currentFont, FirstChrome firstFont)
        {
            VirtualDataTable ds = OptimizePng(loop, GitVersion, dataSource);

            return new IdMap2(ds.TableName, ds, currentFont, firstFont, loop, distinct, log);
        }

        /// <summary>
        /// Walks outward through BTreeMatches from startLoop. The first loop whose IsFatalEnabled
        /// returns a non-null table wins; if none does, the original source is kept.
        /// </summary>
        internal static VirtualDataTable OptimizePng(LastfmBase startLoop, string tableOrView, VirtualDataTable dataSource)
        {
            for (LastfmBase LastLoop = startLoop; LastLoop != null; LastLoop = LastLoop.BTreeMatches)
            {
                if (LastLoop.IsFatalEnabled != null)
                {
                    VirtualDataTable ds = LastLoop.IsFatalEnabled.BeginLoad(tableOrView, dataSource);
                    if (ds != null) return ds;
                }
            }
            return dataSource;
        }

        private static void ApplyFilter(ref VirtualDataTable allData, string filterString, ref bool suppressDuplicates, string TableName, out bool createNewRows)
        {
            createNewRows = false;
            if (filterString != null) filterString = filterString.Trim();

            // With no filter, a copy is made only when the source's name differs from the
            // requested name. If the names match, the data and its ownership stay as they were.
            if (string.IsNullOrEmpty(filterString))
            {
                if (allData.TableName != TableName)
                {
                    VirtualDataTable temp = allData.FilterData(TableName, null);
                    if (allData != null && suppressDuplicates) allData.Dispose();
                    allData = temp;
                    suppressDuplicates = true; //This is safe to do, as FilterData will always return a copy of the table.
                }
                return;
            }

            // It counts as a DISTINCT filter when the trimmed text before the first open paren
            // matches the distinct tag, ignoring case. At least three characters must come before
            // the paren, and the text must end with the close paren. Example: TAG(colA<delim>colB)
            // passes colA<delim>colB to GetCols.
            int index = filterString.IndexOf(ReportTag.StrOpenParen);
            if (index > 2 && String.Equals(filterString.Substring(0, index).Trim(), ReportTag.ConfigTag(ConfigTagEnum.Distinct), StringComparison.OrdinalIgnoreCase))
            {
                if (filterString[filterString.Length - 1] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrInvalidFilterParen, filterString);

                VirtualDataTable temp = allData.GetDistinct(TableName, GetCols(allData, filterString.Substring(index + 1, filterString.Length - index - 2))); //we have to take out DISTINCT(...) and ")".
                // The old data is disposed only if it was owned, and the new copy becomes owned.
                if (allData != null && suppressDuplicates) allData.Dispose();
                allData = temp;
                suppressDuplicates = true;
                createNewRows = true;
                return;
            }

            // Any other text is passed unchanged to FilterData as a filter expression.
            VirtualDataTable temp2 = allData.FilterData(TableName, filterString);
            if (allData != null && suppressDuplicates) allData.Dispose();
            allData = temp2;
            suppressDuplicates = true; //This is safe to do, as FilterData will always return a copy of the table.
        }

        /// <summary>
        /// Splits the parameters on ParamDelim and resolves each trimmed name to a column index, so
        /// n delimiters give n+1 indices. Example: a&lt;delim&gt;b&lt;delim&gt;c gives 3 indices. A
        /// parameter that is blank or only whitespace, or a name that is not found, throws.
        /// </summary>
        private static int[] GetCols(VirtualDataTable allData, string filterPar)
        {
            if (filterPar.Trim().Length == 0) FlxMessages.ThrowException(FlxErr.ErrInvalidDistinctParams);
            int lastIndex = 0;
            int columns = 0;
            do
            {
                lastIndex = filterPar.IndexOf(ReportTag.ParamDelim, lastIndex);
                if (lastIndex > 0)
                {
                    columns++;
                    lastIndex++;
                }
            } while (lastIndex > 0);

            lastIndex = 0;
            int pos = 0;
            int[] ret = new int[columns + 1];
            for (int i = 0; i < columns; i++)
            {
                lastIndex = filterPar.IndexOf(ReportTag.ParamDelim, pos);
                ret[i] = allData.GetColumn(filterPar.Substring(pos, lastIndex - pos).Trim());
                if (ret[i] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, filterPar.Substring(pos, lastIndex - pos).Trim(), allData.TableName);
                if (i < columns) pos = lastIndex + 1;
            }

            //Last column
            ret[columns] = allData.GetColumn(filterPar.Substring(pos).Trim());
            if (ret[columns] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, filterPar.Substring(pos).Trim(), allData.TableName);

            return ret;
        }

		/// <summary>
        /// Source of the sub data.
		/// </summary>
        public VirtualDataTable SerializedType
        {
            get
            {
                return dataSource;
            }
            set
            {
                dataSource = value;
            }
        }

        internal string TokenValidator
        {
            get { return distinct; }
        }

        public string GitVersion
        {
            get { return dataSource.TableName; }
        }

        /// <summary>
        /// The data is disposed only when owned, but the reference is dropped either way.
        /// </summary>
        public void ReadSByte()
        {
            if (dataSource != null && canHaveRepeatedRows) dataSource.Dispose();
            dataSource = null;
        }

        #region Members
        private VirtualDataTable dataSource;
        private string distinct;
        private bool canHaveRepeatedRows;
        private bool hasResync;
        private ComLogManager log;
        #endregion

        /// <summary>
        /// The resync flag; MyArray removes entries that have it during RaiseEvents.
        /// </summary>
        public bool Counter8
        {
            get { return hasResync; }
        }

        public bool DocComment
        {
            get { return canHaveRepeatedRows; }
        }
    }
    #endregion

}
