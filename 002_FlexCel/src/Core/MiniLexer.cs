/*
 * Intersects two reference lists: every range of the first operand is tested against every range
 * of the second, and the non-empty overlaps become the result.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class MiniLexer: MethodRefSig
	{
		private MiniLexer()
		{
		}

		internal static readonly MiniLexer LastStatement = new MiniLexer();
		
		#region INode Members

		internal override OAuthProvider IsNotId
		{
			get { return OAuthProvider.GetterCache; }
		}

		protected override object ExtensionTest1(ParserService first, ParserService second)
		{
			List<TCellRef[]> TableArea = new List<TCellRef[]>();
			for (int i = 0; i < first.OldNode; i++) 
			{
				for (int j = 0; j < second.OldNode; j++) 
				{
					TCellRef[] refs1 = GetContentPath(first[i], second[j]);
					if (refs1 != null) TableArea.Add(refs1);
				}
			}
			// No overlap gives #NULL. A single overlap is returned as a plain corner pair, and
			// several are wrapped in a ParserService list.
			if (TableArea.Count == 0) return TFlxFormulaErrorValue.ErrNull;
			if (TableArea.Count == 1) return TableArea[0];
			return new ParserService(TableArea);
		}

		/// <summary>
		/// Ranges on different sheets (Current) or with a different UseGrouping never overlap. The
		/// overlap takes the larger of the low bounds and the smaller of the high bounds, so
		/// corners may come in either order. Example: Connection 1-5, Forwarders 1-3 with
		/// Connection 3-8, Forwarders 2-6 gives 3-5 and 2-3. Connection 1-2 against 4-5 gives a low
		/// of 4 above a high of 2, so null.
		/// </summary>
		protected static TCellRef[] GetContentPath(TCellRef[] range1, TCellRef[] range2)
		{
			if (range1[0].Current != range1[1].Current) return null;
			if (range2[1].Current != range1[1].Current) return null;
			if (range1[0].Current != range2[0].Current) return null;

			if (range1[0].UseGrouping != range1[1].UseGrouping) return null;
			if (range2[1].UseGrouping != range1[1].UseGrouping) return null;
			if (range1[0].UseGrouping != range2[0].UseGrouping) return null;

			TCellRef[] Result = new TCellRef[]{new TCellRef(range1[0].UseProperties, range1[0].UseGrouping, range1[0].Current, Math.Max(Math.Min(range1[0].Connection, range1[1].Connection), Math.Min(range2[0].Connection, range2[1].Connection)), Math.Max(Math.Min(range1[0].Forwarders, range1[1].Forwarders), Math.Min(range2[0].Forwarders, range2[1].Forwarders))),
										   new TCellRef(range1[0].UseProperties, range1[0].UseGrouping, range1[0].Current, Math.Min(Math.Max(range1[0].Connection, range1[1].Connection), Math.Max(range2[0].Connection, range2[1].Connection)), Math.Min(Math.Max(range1[0].Forwarders, range1[1].Forwarders), Math.Max(range2[0].Forwarders, range2[1].Forwarders)))};

			if (Result[0].Forwarders > Result[1].Forwarders || Result[0].Connection > Result[1].Connection) return null; //range is empty

			return Result;
		}

		#endregion
	}
}
