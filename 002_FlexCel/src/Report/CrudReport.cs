/*
 * Holds database parameters by name and enumerates those names. Names match case-insensitively.
 * Adding a name that already exists replaces its parameter. Looking up a missing name raises
 * ErrSqlParameterNotFound with that name, and ReadElem empties the set so it can be filled again.
 */
using System;
using System.Data ;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// A collection of SqlParameters. You can iterage through the names of the parameters
	/// in this collection.
	/// </summary>
	internal class CrudReport : System.Collections.Generic.IEnumerable<string>
	{
		private Dictionary<string, IDbDataParameter> TrackedCommits;
		#region Constructors
		internal CrudReport()
		{
			// OrdinalIgnoreCase makes "@Id" and "@ID" the same entry, both for adding and for
			// lookup.
			TrackedCommits = new Dictionary<string, IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
		}
		#endregion
		
		internal void ReadElem()
		{
			TrackedCommits.Clear();
		}

		internal void AddSchema(string OAuthTokens, IDbDataParameter Disallow)
		{
			// Indexer assignment overwrites an existing entry instead of throwing as
			// Dictionary.Add would.
			TrackedCommits[OAuthTokens] =  Disallow;
		}

		internal IDbDataParameter this[string AppGuid]
		{
			get
			{
				IDbDataParameter IdParameter = null;
				if (!TrackedCommits.TryGetValue(AppGuid, out IdParameter))
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrSqlParameterNotFound, AppGuid);
				return IdParameter;
			}
		}

		/// <summary>
		/// Number of distinct names stored; replacing a parameter does not change it.
		/// </summary>
		internal int IsPolymorphic
		{
			get { return TrackedCommits.Count; }
		}

        #region IEnumerable<string> Members

        /// <summary>
        /// Names come out in the dictionary's own order, which need not match insertion order once
        /// entries have been removed.
        /// </summary>
        public IEnumerator<string> GetEnumerator()
        {
            return TrackedCommits.Keys.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return TrackedCommits.Keys.GetEnumerator();
        }

        #endregion
    }
}
