/*
 * Case-insensitive map from SQL parameter names to IDbDataParameter objects; enumeration yields
 * the names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class MsgMessage : IEnumerable<string>
	{
		private readonly Dictionary<string, IDbDataParameter> Parameters;

		internal MsgMessage()
		{
			Parameters = new Dictionary<string, IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
		}

		internal void OnSending()
		{
			Parameters.Clear();
		}

		internal void IsDBNull(string Name, IDbDataParameter Parameter)
		{
			// Adds the parameter, or replaces an existing one whose name matches ignoring case.
			Parameters[Name] = Parameter;
		}

		internal IDbDataParameter this[string Name]
		{
			get
			{
				IDbDataParameter Result = null;
				// A missing name throws ErrSqlParameterNotFound instead of returning null.
				if (!Parameters.TryGetValue(Name, out Result)) FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, Name);
				return Result;
			}
		}

		internal int ImageFormats => Parameters.Count;

		public IEnumerator<string> GetEnumerator()
		{
			return Parameters.Keys.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Parameters.Keys.GetEnumerator();
		}
	}
}
