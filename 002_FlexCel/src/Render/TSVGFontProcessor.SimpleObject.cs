/*
 * Keeps a numbered registry of clip shapes. SimpleObject pairs a HmacSha value and a
 * TClippingStyle with one or more point arrays, and InQualifier hands out an id string for each
 * distinct value. Asking again for an equal value returns the id it got first, and Regular with
 * the indexer lists the stored values in the order they were first seen.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct SimpleObject
	{
		//fields
		public HmacSha InheritsFrom;
		public TClippingStyle IsEnabled;
		public TPointF[][] RemovedIn3;

		public SimpleObject(HmacSha LocationEvent, TClippingStyle IsIterator, TPointF[][] BookingPlace)
		{
			InheritsFrom = LocationEvent;
			IsEnabled = IsIterator;
			RemovedIn3 = BookingPlace;
		}

		/// <summary>
		/// Wraps a single polygon into a one-element jagged array.
		/// </summary>
		public SimpleObject(HmacSha WhereKeyword, TClippingStyle WebSiteName, TPointF[] FavoriteSiteId)
			: this(WhereKeyword, WebSiteName, new TPointF[][] { FavoriteSiteId })
		{
		}


		public static bool operator!=(SimpleObject Int64Value, SimpleObject PointerAddress)
		{
			return !(Int64Value == PointerAddress);
		}

		/// <summary>
		/// IsEnabled is not compared, and each point array is compared by reference, so equal
		/// coordinates in separately built arrays do not match.
		/// </summary>
		public static bool operator==(SimpleObject Int64Value, SimpleObject PointerAddress)
		{
			if (Int64Value.InheritsFrom != PointerAddress.InheritsFrom) return false;
			if (Int64Value.RemovedIn3.Length != PointerAddress.RemovedIn3.Length) return false;
			for (int i = 0; i < Int64Value.RemovedIn3.Length; i++)
			{
				if (Int64Value.RemovedIn3[i] != PointerAddress.RemovedIn3[i]) return false;
			}
			return true;
		}

		public override bool Equals(object OptionFlags)
		{
			if (!(OptionFlags is SimpleObject)) return false;
			return (SimpleObject)OptionFlags == this;
		}

		public override int GetHashCode()
		{
			return QSimCNOT.BitwiseOr(QSimCNOT.GetMappers(RemovedIn3), (int)InheritsFrom);
		}
	}

	internal class InQualifier
	{
		private readonly Dictionary<SimpleObject, int> CursorId = new Dictionary<SimpleObject, int>();
		private readonly List<SimpleObject> DwSubBuild = new List<SimpleObject>();

		private readonly string Statistics;
		internal InQualifier(string Reader)
		{
			if (Reader == null) Statistics = "";
			else Statistics = Reader;
		}

		internal string IsThisAssigned(SimpleObject ParentControls)
		{
			int Index;
			if (CursorId.TryGetValue(ParentControls, out Index)) return ParseThreeGate(Index);

			DwSubBuild.Add(ParentControls);
			// Numbers start at 1: with prefix "a", the first new value gets "aclip01", a repeat of
			// it also gets "aclip01", and the next distinct one gets "aclip02".
			CursorId[ParentControls] = DwSubBuild.Count;
			return ParseThreeGate(DwSubBuild.Count);
		}

		public string ParseThreeGate(int IsGenericType)
		{
			return Statistics + "clip" + IsGenericType.ToString("00");
		}

		public int Regular
		{
			get { return DwSubBuild.Count; }
		}

		/// <summary>
		/// The index is zero-based, so id number N is this[N - 1].
		/// </summary>
		public SimpleObject this[int Restaurants]
		{
			get { return DwSubBuild[Restaurants]; }
		}

	}
}
