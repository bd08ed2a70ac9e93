/*
 * Holds two small key structs compared field by field, and a cache keyed by five integers in which
 * each entry holds a per-object depth table and a follow-up value. OpenBlock fills the cache.
 * IsJobStateful looks up the depth stored for one object under a key. ResetLastError returns the
 * entry's stored value, or on a miss the month argument it was given.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


#pragma warning disable 1591

namespace FlexCel.Core
{
	#region Structs
	#region MatchData
	/// <summary>
	/// Value-type key: equality needs all three fields equal, and the hash mixes the same three
	/// fields so equal keys hash alike.
	/// </summary>
	internal struct MatchData
	{
		internal double Arguments;
		internal string Predicate;
		internal TUIFontStyle Stopping;

		internal MatchData(double argument, string predicate, TUIFontStyle stopping)
		{
			Arguments = argument;
			Predicate = predicate;
			Stopping = stopping;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is MatchData)) return false;
			return (MatchData)obj == this;
		}

		public static bool operator ==(MatchData left, MatchData right)
		{
			return left.Arguments == right.Arguments && left.Predicate == right.Predicate && left.Stopping == right.Stopping;
		}

		public static bool operator !=(MatchData left, MatchData right)
		{
			return !(left == right);
		}

		public override int GetHashCode()
		{
			// A null Predicate hashes as 0, so two keys with null predicates still produce the
			// same hash.
			return InstanceOption.EvaluateTest(Arguments.GetHashCode(), Predicate == null ? 0 : Predicate.GetHashCode(), Stopping.GetHashCode());
		}
	}
	#endregion

	#region NestedSource
	internal struct NestedSource
	{
		internal int Column;
		internal int Row;
		internal int Sheet;

		internal NestedSource(int column, int row, int sheet)
		{
			Column = column;
			Row = row;
			Sheet = sheet;
		}

		internal bool TestQuery(int Column, int Row, int Sheet)
		{
			return this.Column == Column && this.Row == Row && this.Sheet == Sheet;
		}

		/// <summary>
		/// True when any of the three coordinates is zero or negative, e.g. (3, 0, 1) returns true.
		/// </summary>
		internal bool InList()
		{
			return Column <= 0 || Row <= 0 || Sheet <= 0;
		}

		#region Equals & Hash
		public override bool Equals(object obj)
		{
			if (!(obj is NestedSource)) return false;
			return (NestedSource)obj == this;
		}

		public static bool operator ==(NestedSource left, NestedSource right)
		{
			return left.Column == right.Column && left.Row == right.Row && left.Sheet == right.Sheet;
		}

		public static bool operator !=(NestedSource left, NestedSource right)
		{
			return left.Column != right.Column || left.Row != right.Row || left.Sheet != right.Sheet;
		}

		public override int GetHashCode()
		{
			return InstanceOption.EvaluateTest(Column, Row, Sheet);
		}
		#endregion

	}
	#endregion
	#endregion

	internal class Qtz205Job
	{
		/// <summary>
		/// depth stays -1 whenever this returns false, either because no entry exists for the
		/// five-integer key or because the entry holds no depth for typeDef.
		/// </summary>
		internal bool IsJobStateful(int yearIdx, int monthIdx, int dayIdx, int monthMinus12, int dayMinus31, object typeDef, out int depth)
		{
			depth = -1;
			LiftedOperator firmwareFiles;
			if (!DefaultAccept.TryGetValue(new AudienceScope(yearIdx, monthIdx, dayIdx, monthMinus12, dayMinus31), out firmwareFiles)) return false;
			return firmwareFiles.ErrorDebugging.TryGetValue(typeDef, out depth);
		}

		internal int ResetLastError(int year, int month, int day, int monthMinus12, int dayMinus31)
		{
			LiftedOperator firmwareFiles;
			// On a miss the caller's month comes back unchanged.
			if (!DefaultAccept.TryGetValue(new AudienceScope(year, month, day, monthMinus12, dayMinus31), out firmwareFiles)) return month;
			return firmwareFiles.InterfaceType;
		}

		internal void OpenBlock(int year, int month, int day, int monthMinus12, int dayMinus31, int depth, object typeDef)
		{
			if (typeDef == null) return;
			// e.g. month 3 and monthMinus12 7 differ by 4, so nothing is stored and later lookups
			// miss.
			if (monthMinus12 - month < 5) return; //The cache works very bad under these conditions. Don't cache it.

			LiftedOperator firmwareFiles;
			var indexRecord = new AudienceScope(year, month, day, monthMinus12, dayMinus31);
			if (!DefaultAccept.TryGetValue(indexRecord, out firmwareFiles))
			{
				// A new entry starts from month, matching what ResetLastError returns before any
				// store.
				firmwareFiles = new LiftedOperator(month);
				DefaultAccept[indexRecord] = firmwareFiles;
			}

			// The first depth recorded for a typeDef is kept, while InterfaceType is overwritten
			// on every call, e.g. depth 4 stores 5.
			if (!firmwareFiles.ErrorDebugging.ContainsKey(typeDef)) firmwareFiles.ErrorDebugging[typeDef] = depth;
			firmwareFiles.InterfaceType = depth + 1;
		}

		private Dictionary<AudienceScope, LiftedOperator> DefaultAccept = new Dictionary<AudienceScope, LiftedOperator>();
	}
}
