/*
 * Named parameter store with case-insensitive keys. TestAddition adds or replaces an entry by
 * name, and the indexer raises ErrSqlParameterNotFound for an unknown name. Enumeration yields the
 * names only.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace FlexCel.Report
{
	/// <summary>
	/// A collection of IDbDataParameter objects.
	/// </summary>
	internal class ZoomBlurEffect: IEnumerable<string>
	{
		private Dictionary<string, IDbDataParameter>Value;

		internal ZoomBlurEffect()
		{
			Value = new Dictionary<string, IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
		}

		internal void GetTokenName()
		{
			// Removes every entry so the store can be refilled.
			Value.Clear();
		}

		internal void TestAddition(string Name, IDbDataParameter Parameter)
		{
			// Assigning through the indexer means a repeated name, in any letter case, replaces
			// the earlier parameter instead of throwing.
			Value[Name] = Parameter;
		}

		internal IDbDataParameter this[string Name]
		{
			get
			{
				IDbDataParameter pe = null;
				if (!Value.TryGetValue(Name, out pe))
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrSqlParameterNotFound, Name);

				return pe;

			}
		}

		internal int GuidId
		{
			get
			{
				return Value.Count;
			}
		}


		#region IEnumerable<string> Members

		public IEnumerator<string> GetEnumerator()
		{
			return Value.Keys.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return Value.Keys.GetEnumerator();
		}

		#endregion

	}
}
