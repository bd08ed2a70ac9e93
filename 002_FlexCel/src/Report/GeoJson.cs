/*
 * Case-insensitive map from adapter name to RadialBlurData. Enumeration yields the names, and
 * Boolean1 gives their count.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Report
{
/// <summary>
/// Enumerates the DataAdpaters defined.
/// </summary>
internal class GeoJson : IEnumerable<string>
{
	private Dictionary<string, RadialBlurData> QueryBuilder;

	internal GeoJson()
	{
		QueryBuilder = new Dictionary<string, RadialBlurData>(StringComparer.OrdinalIgnoreCase);
	}

	internal void GetDataFields()
	{
		QueryBuilder.Clear();
	}

	internal void RemoveSuffix(string InputProperty, RadialBlurData AsObjectId)
	{
		// Adding an existing name replaces its entry, comparing names without regard to case.
		QueryBuilder[InputProperty] = AsObjectId;
	}

	internal RadialBlurData this[string EmptyTemplate]
	{
		get
		{
			RadialBlurData Fn = null;
			// An unknown name returns null rather than throwing, unlike the SQL parameter table in
			// LeafDimVar.
			if (QueryBuilder.TryGetValue(EmptyTemplate, out Fn)) return Fn;
			return null;
		}
	}

	#region IEnumerable<string> Members
	IEnumerator<string> IEnumerable<string>.GetEnumerator()
	{
		return QueryBuilder.Keys.GetEnumerator();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return QueryBuilder.Keys.GetEnumerator();
	}

	#endregion

	internal Int32 Boolean1
	{
		get
		{
			return QueryBuilder.Count;
		}
	}
}}
