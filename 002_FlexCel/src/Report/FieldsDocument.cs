/*
 * Holds MixinMatch items in the order they were added. SetTables appends one item and
 * CloseNamespace empties the list. The indexer and ExpiresIn give positional access and the count,
 * and both enumerators walk the same list.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Security;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	/// <summary>
	/// A list of fields that can be enumerated.
	/// Internal use only.
	/// </summary>
	internal sealed class FieldsDocument:IEnumerable<MixinMatch>
	{
		List <MixinMatch> list;
		public FieldsDocument()
		{
			list = new List<MixinMatch>();
		}

		public void CloseNamespace()
		{
			list.Clear();
		}

		public void SetTables(MixinMatch field)
		{
			list.Add(field);
		}

		/// <summary>
		/// Index must be from 0 to ExpiresIn minus 1, otherwise List throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public MixinMatch this[int Index]
		{
			get
			{
				return list[Index];
			}
		}

		public int ExpiresIn
		{
			get {return list.Count;}
		}
		#region IEnumerable<MixinMatch> Members

		IEnumerator<MixinMatch> System.Collections.Generic.IEnumerable<MixinMatch>.GetEnumerator()
		{
			return list.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return list.GetEnumerator();
		}

		#endregion


	}
}
