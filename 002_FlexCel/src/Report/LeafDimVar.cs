/*
 * Case-insensitive map from SQL parameter name to an IDbDataParameter. Enumeration yields the
 * names, and ClientApp gives their count.
 */
using System;
using System.Data;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
/// <summary>
/// Enumerates the SQL parameters defined.
/// </summary>
internal class LeafDimVar : IEnumerable<string>
{
	private Dictionary<string, IDbDataParameter> Rmeove;

	internal LeafDimVar()
	{
		Rmeove = new Dictionary<string, IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
	}
	internal void FlushTest()
	{
		Rmeove.Clear();
	}

	internal void GetItems(string AllEndpoints, IDbDataParameter EqualsKeyword)
	{
		// Adding an existing name replaces its parameter instead of throwing.
		Rmeove[AllEndpoints] = EqualsKeyword;
	}

	internal IDbDataParameter this[string RetryCount]
	{
		get
		{
			IDbDataParameter Fn = null;
			// An unknown name throws ErrSqlParameterNotFound, so callers never receive null for a
			// missing parameter.
			if (!Rmeove.TryGetValue(RetryCount, out Fn))FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, RetryCount);
			return Fn;
		}
	}

	internal Int32 ClientApp
	{
		get
		{
			return Rmeove.Count;
		}
	}

	#region IEnumerable<string> Members
	public IEnumerator<string> GetEnumerator()
	{
		return Rmeove.Keys.GetEnumerator();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return Rmeove.Keys.GetEnumerator();
	}

	#endregion
}}
