/*
 * List of DoubleParser items kept in insertion order until QueryOnEmit sorts them in place using a
 * SqliteDialect comparer. After that sort, index positions no longer reflect the order of
 * ConstructUri calls.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
internal class ReaderStrategy
{
	List<DoubleParser> Ampersand;

	internal ReaderStrategy()
	{
		Ampersand = new List<DoubleParser>();
	}

	internal void ConstructUri(DoubleParser IndexValue)
	{
		Ampersand.Add(IndexValue);
	}

	internal Int32 AllowOverflow { get { return Ampersand.Count; } }
	internal DoubleParser this[int Dropped] { get { return Ampersand[Dropped]; } }

	internal void QueryOnEmit()
	{
		SqliteDialect TokenInfo = new SqliteDialect();
		Ampersand.Sort(TokenInfo);
	}
}}
