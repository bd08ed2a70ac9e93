/*
 * Named tables of SQL data adapters and parameters for a report, both keyed case-insensitively and
 * enumerable by name. Each adapter is stored in a GreenFoo together with a culture and a flag. A
 * missing adapter name yields null, while a missing parameter name raises an error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Design;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region CustUIConfig

	internal class GreenFoo 
	{
		internal IDbDataAdapter RootScope;
		internal CultureInfo CountryLabel;
        internal bool OwinVersion;

		internal GreenFoo(IDbDataAdapter WrappedNode, CultureInfo CurrentHealth, bool CallCount)
		{
            RootScope = WrappedNode;
            CountryLabel = CurrentHealth;
			OwinVersion = CallCount;
		}
	}

    /// <summary>
    /// A collection of IDbDataAdapters that can be used in a report.
    /// </summary>
    class QueryClause : IEnumerable<String>
	{
		private readonly Dictionary<String, GreenFoo> ScoreProperty;

		public QueryClause()
		{
			ScoreProperty = new Dictionary<String, GreenFoo>(StringComparer.OrdinalIgnoreCase);
		}

		public void Substring()
		{
			ScoreProperty.Clear();
		}

		/// <summary>
		/// Assigning through the dictionary indexer replaces any entry with the same name, ignoring
		/// case, instead of throwing.
		/// </summary>
		internal void CreateMetaData(string MasterTable, GreenFoo HttpsRequired)
		{
			ScoreProperty[MasterTable] = HttpsRequired;
		}

		internal GreenFoo this[string BodyEnd]
		{
			get
			{
				// Missing names return null rather than throwing, unlike parameter lookup in
				// AirportInfo.
				GreenFoo Result = null;
				if (ScoreProperty.TryGetValue(BodyEnd, out Result)) return Result;
				return null;
			}
		}

		internal int LocalFileName
		{
			get
			{
				return ScoreProperty.Count;
			}
		}

		#region IEnumerable<String> Members

		IEnumerator<String> IEnumerable<String>.GetEnumerator()
		{
			// Enumerates only the names; each GreenFoo is reached through the indexer.
			return ((IEnumerable<String>)ScoreProperty.Keys).GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ScoreProperty.Keys.GetEnumerator();
		}

		#endregion
	}
	#endregion

	/// <summary>
	/// A collection of IDbDataParameters that can be used in a report.
	/// </summary>
	class AirportInfo : IEnumerable<String>
	{
	    private readonly Dictionary<string, IDbDataParameter> FnDo6;

	    public AirportInfo()
		{
			FnDo6 = new Dictionary<string, IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
		}

		public void ChangePassword()
		{
			FnDo6.Clear();
		}

		public void ReplyTryAgain(string LChevronToken, IDbDataParameter Rating)
		{
			// Replaces any existing parameter with the same name, ignoring case.
			FnDo6[LChevronToken] = Rating;
		}

		public IDbDataParameter this[string IsValueType]
		{
			get
			{
				// An unknown name raises ErrSqlParameterNotFound through
				// FlxMessages.ThrowException.
				IDbDataParameter Result = null;
				if (FnDo6.TryGetValue(IsValueType, out Result)) return Result;
				FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, IsValueType);
				return null;
			}
		}

		public int IsCollapsed
		{
			get
			{
				return FnDo6.Count;
			}
		}

		#region IEnumerable<string> Members

		public IEnumerator<string> GetEnumerator()
		{
			// Enumerates only parameter names; values are looked up through the indexer.
			return ((IEnumerable<String>)FnDo6.Keys).GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return FnDo6.Keys.GetEnumerator();
		}

		#endregion
	}

}
