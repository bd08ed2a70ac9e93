/*
 * Holds named database parameters in a dictionary whose names ignore case, so "Id" and "ID" are
 * one entry. GetVisualPos adds or replaces a parameter by name, and GetNewInstance empties the
 * dictionary. The indexer throws ErrSqlParameterNotFound for an unknown name, and enumeration
 * yields the names in the dictionary's unspecified order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ProductTypeDto: IEnumerable<string>
	{
		private Dictionary<string, System.Data.IDbDataParameter> XmlSerializer;
		
		internal ProductTypeDto()
		{
			this.XmlSerializer = new Dictionary<string, System.Data.IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
		}

		internal void GetNewInstance()
		{
			this.XmlSerializer.Clear();
		}

		internal void GetVisualPos(string AllowDocking, System.Data.IDbDataParameter CaretOpacity)
		{
			// A repeated name replaces the earlier parameter instead of throwing.
			this.XmlSerializer[AllowDocking] = CaretOpacity;
		}

		internal System.Data.IDbDataParameter this[string SortFly]
		{
			get
			{
				System.Data.IDbDataParameter Result;
				if (!XmlSerializer.TryGetValue(SortFly, out Result))
				{
					FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, SortFly);
				}
				return Result;
			}
		}
		
		internal int Continuation
		{
			get {return XmlSerializer.Count;}
		}
		
		#region Ienumerable methods
		public IEnumerator<string> GetEnumerator()
		{
			return XmlSerializer.Keys.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return XmlSerializer.Keys.GetEnumerator();
		}
		#endregion
	}
}
