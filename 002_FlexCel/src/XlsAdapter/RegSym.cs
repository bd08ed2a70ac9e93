/*
 * CreateTwo builds a new RegSym: NameConflict2 fills the inherited state, then the field
 * assignments copy each field here. MarkerElement and InEqualityRole start at 1.5 and 0.75 but are
 * always overwritten from the source.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	internal class RegSym : JsonObject
	{
		internal ModuleWriter OrgWrite;
		internal readonly List<TObjectProperties> RetryWith = new List<TObjectProperties>();
		internal double MarkerElement = 1.5;
		internal NilExpr DeclSecurity;
		internal double IsInCallback;
		internal long[] FindId;
		internal double InEqualityRole = 0.75;

		public RegSym ReadRetType()
		{
			RegSym r = new RegSym();
			NameConflict2(r);
			r.OrgWrite = OrgWrite;
			r.MarkerElement = MarkerElement;
			r.DeclSecurity = DeclSecurity;
			r.IsInCallback = IsInCallback;
			// FindId is not assigned directly but goes through TryGet.
			r.FindId = TryGet(FindId);
			r.InEqualityRole = InEqualityRole;
			
			if (RetryWith != null)
			{
				for (int i = 0; i < RetryWith.Count; i++)
				{
					// Each entry's Clone result is cast to TObjectProperties. A result of another
					// type throws InvalidCastException.
					r.RetryWith.Add((TObjectProperties)RetryWith[i].Clone());
				}
			}
			
			return r;

		}

		public override TypeRankPair CreateTwo()
		{
			return this.ReadRetType();
		}

	}
}
