/*
 * Stores SQL parameters by name, case-insensitively, and enumerates their names.
 */
namespace FlexCel.Report
{
	using System;
	using System.Collections.Generic;
	
	internal class TextNode: System.Collections.IEnumerable, System.Collections.Generic.IEnumerable<string>
	{
		readonly Dictionary<string, System.Data.IDbDataParameter> parameters;

		internal TextNode()
		{
			parameters = new Dictionary<string, System.Data.IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
		}

		internal void UniqueImports()
		{
			// Removes every stored parameter.
			parameters.Clear();
		}

		internal void IsStaticResult(string parameter, System.Data.IDbDataParameter val)
		{
			// Adds a parameter, or replaces the one with the same name, ignoring case.
			parameters[parameter] = val;
		}

		internal System.Data.IDbDataParameter this[string parameter]
			
		{
			get
			{
				System.Data.IDbDataParameter res = null;
				// An unknown name is reported through FlxMessages as a missing SQL parameter
				// error.
				if (!parameters.TryGetValue(parameter, out res)) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrSqlParameterNotFound, parameter);
				return res;
			}
		}

		internal int LabeledLatLngs
		{
			get { return parameters.Count; }
		}

		public System.Collections.Generic.IEnumerator<string> GetEnumerator()
		{
			// Both enumerators yield the parameter names, not the parameters.
			return parameters.Keys.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return parameters.Keys.GetEnumerator();
		}
	}
}
