/*
 * Base for an element that owns a list of child entries and a saved array of attributes.
 * Exception2 takes the attributes from a PinvokeMap, and SetIsRootClass writes them and the
 * children back through a PullOperation. The other forwarding methods pass their arguments to each
 * non-null child. IsPartialOnly builds a copy through the subclass's Consume.
 */
using System.Collections.Generic;

using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal abstract class HttpUtility<T> where T: GroupMatcher
	{
		private Ensure[] LabelTip;
        protected List<T> ASCENDING;

		#region Abstract Signatures
		internal abstract long PresetBorder
		{ 
			get; 
		}
		
		internal abstract HttpUtility<T> Consume();

		#endregion

        protected HttpUtility()
        {
            ASCENDING = new List<T>();
        }

		/// <summary>
		/// Drops id, invalid, refreshOnLoad and upgradeOnRefresh from what was read, so none of
		/// them is stored twice. When MenuIcon is set, an invalid attribute with value true is put
		/// first.
		/// </summary>
		protected void Exception2(PinvokeMap MetricsLevel, bool MenuIcon)
		{
			List<Ensure> Attributes = new List<Ensure>();
			if (MenuIcon)
			{
				Attributes.Add(new Ensure("", "invalid", "true", ""));
			}
			foreach(Ensure a in MetricsLevel.QueryParts())
			{
				if (a.ModelChildren != "id" &&
					a.ModelChildren != "invalid" &&
					a.ModelChildren != "refreshOnLoad" &&
					a.ModelChildren != "upgradeOnRefresh")
					Attributes.Add(a);
			}
			LabelTip = Attributes.ToArray();
		}

		internal void SetIsRootClass(PullOperation ControlPoints, string DotLocation, bool RouteParam)
		{
			// Without a prior Exception2 call, or a copy of one, LabelTip is null and nothing is
			// written, not even the element or its children.
			if (LabelTip == null) return;

			ControlPoints.GetEventProps(DotLocation, true);

			foreach (Ensure a in LabelTip)
			{
				if (a.OriginalName == "http://www.w3.org/2000/xmlns/")
					continue; //do not write xml schema namespaces
				// The stored cacheId is not written back; the value of PresetBorder is written in
				// its place.
				if (a.ModelChildren == "cacheId")
				{
					ControlPoints.CenterViewOn("cacheId", PresetBorder);
					continue;
				}
				ControlPoints.CreateLookupY(a.BasicName, a.OriginalName, a.ModelChildren, a.REFTYPE);
			}

			if (RouteParam)
			{
				ControlPoints.TestId("refreshOnLoad", true);
				ControlPoints.TestId("upgradeOnRefresh", true);
			}

			// Children are written after every attribute and before Rename, which comes last.
			foreach (T e in ASCENDING)
			{
				e.GetPageRanges(ControlPoints);
			}
			ControlPoints.Rename();
		}

		internal void PseudoClass(TXlsCellRange AssertMessage, int PrimalityTest, int IsAssembly, TDrawingGroupCache HandlesClause)
		{
			for (int i = 0; i < ASCENDING.Count; i++)
			{
				T g = ASCENDING[i];
				if (g != null)
				{
					g.GetResultData(AssertMessage, PrimalityTest, IsAssembly, HandlesClause);
				}
			}
		}

		internal void Errmsg(TXlsCellRange ExpiredMessage, int VariableType, int FieldCount, TDrawingGroupCache NullableInt)
		{
			for (int i = 0; i < ASCENDING.Count; i++)
			{
				T g = ASCENDING[i];
				if (g != null)
				{
					g.FillFromStatic(ExpiredMessage, VariableType, FieldCount, NullableInt);
				}
			}
		}

        internal void MatchProperty(string KeyRemapMode, string StatusLine)
        {
            for (int i = 0; i < ASCENDING.Count; i++)
            {
                T g = ASCENDING[i];
                if (g != null)
                {
                    g.GetCommandFor(KeyRemapMode, StatusLine);
                }
            }
        }

        internal void BasicAuth(int ServiceTypes, int EscapedValue, ScanMode RequestEmail)
        {
            for (int i = 0; i < ASCENDING.Count; i++)
            {
                T g = ASCENDING[i];
                if (g != null)
                {
                    g.ReadOverrides(ServiceTypes, EscapedValue, RequestEmail);
                }
            }
        }

        internal virtual HttpUtility<T> IsPartialOnly(TDrawingGroupCache IsConnecting)
        {
            HttpUtility<T> r = Consume();
            for (int i = 0; i < ASCENDING.Count; i++) 
            {
                T g = ASCENDING[i];
                if (g != null) 
                {
                    // Null children are dropped from the copy, unlike FakeReadIndex.AdvanceStage,
                    // which keeps null entries.
                    r.ASCENDING.Add((T)MvxReference.TryFindParent(g, IsConnecting));
                }
            }
            if (LabelTip != null) 
            {
                r.LabelTip = new Ensure[LabelTip.Length];
                // The array is new but holds the same Ensure objects.
                for(int i = 0; i < LabelTip.Length; i++) r.LabelTip[i] = LabelTip[i];
            }
            return r;
        }
    }
}

#pragma warning restore 1591
