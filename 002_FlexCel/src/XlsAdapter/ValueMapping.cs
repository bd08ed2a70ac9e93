/*
 * Abstract base that keeps a list of InstanceOfExpr items plus attributes selected from a
 * SystemInit. RemoveOrThrow must run before OnExpanding, which otherwise returns without calling
 * Sessions at all. OnExpanding calls Sessions.Uncollapse, passes on each kept attribute and the
 * optional refresh flags, lets every item call FocusItem, and ends with ExitSilent. The remaining
 * methods forward their arguments to each non-null item.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal abstract class ValueMapping<T> where T : InstanceOfExpr
    {
		/// <summary>
		/// Null until RemoveOrThrow runs; after that it holds the kept attributes in source order,
		/// after an optional leading invalid entry.
		/// </summary>
		private UrlTarget[] AsyncMoveNext;
		protected List<T> OperationsRaw;

        protected ValueMapping()
        {
			OperationsRaw = new List<T>();

        }
        /// <summary>
        /// Drops any attribute whose ResponseBytes is id, invalid, refreshOnLoad or
        /// upgradeOnRefresh. For example, with RequiredInput true and source attributes id and
        /// cacheId, the result is the new invalid entry followed by cacheId.
        /// </summary>
        protected void RemoveOrThrow(SystemInit LastStatus, bool RequiredInput)
        {
            List<UrlTarget> att = new List<UrlTarget>();
            if (RequiredInput)
                att.Add(new UrlTarget(String.Empty, "invalid", "true", String.Empty));
            UrlTarget[] unknownMtAtts = LastStatus.ComputeWidth();
            foreach (UrlTarget attr in unknownMtAtts)
            {
                switch (attr.ResponseBytes)
                {
                    case "id":
                    case "invalid":
                    case "refreshOnLoad":
                    case "upgradeOnRefresh":
                        break;
                    default:
                        att.Add(attr);
                        break;
                }
            }
            AsyncMoveNext = att.ToArray();

        }

		/// <summary>
		/// Value passed in place of a captured cacheId attribute's own value in OnExpanding.
		/// </summary>
		internal abstract long QueryOperators{get;}


		internal void OnExpanding(CacheHelpers Sessions, string ViewBag, bool MetricsLevel)
		{
			if (AsyncMoveNext == null) return;
			Sessions.Uncollapse(ViewBag, true);
			foreach (UrlTarget attr in AsyncMoveNext)
			{
				if (attr.TestClass == "http://www.w3.org/2000/xmlns/")
					continue; //Ignore namespace definitions in id, invalid, etc.

				if (attr.ResponseBytes == "cacheId")
				{
					Sessions.ScaleRectangle(attr.ResponseBytes, QueryOperators);
				}
				else
				{
					Sessions.MiLightGreen(attr.OPUriSsl, attr.TestClass, attr.ResponseBytes, attr.FileFound);
				}

			}
			// RemoveOrThrow already dropped any captured refreshOnLoad and upgradeOnRefresh, so
			// these flags are not passed twice.
			if (MetricsLevel)
			{
				Sessions.HasChanges("refreshOnLoad", true);
				Sessions.HasChanges("upgradeOnRefresh", true);
			}

			foreach (T e in OperationsRaw)
			{
				InstanceOfExpr expr = (InstanceOfExpr)e;
                expr.FocusItem(Sessions);
			}
            
			Sessions.ExitSilent();
		}


		/// <summary>
		/// Like OnAnyFailure and AfterRender, this skips null items and keeps list order.
		/// </summary>
		internal void EnforceType(TXlsCellRange ObjectId, int ContentType, int MediaRelationships, StreamMetadata Names)
		{
			for (int i = 0; i < OperationsRaw.Count; i++)
			{
				T sh = OperationsRaw[i];
				if (sh != null)
					sh.OnInlineMethod(ObjectId, ContentType, MediaRelationships, Names);
			}
		}

		internal void OnAnyFailure(TXlsCellRange Page, int AlwaysOutputs, int ShowState, StreamMetadata DynamicTarget)
	{
		for (int i = 0; i < OperationsRaw.Count; i++)
		{
			T sh = OperationsRaw[i];
			if (sh != null)
				sh.MatchIndexer(Page, AlwaysOutputs, ShowState, DynamicTarget);
		}
	}

		internal void AfterRender(int AttributesFromString, int EmptyAssignment, SubDest2 SetParameter)
        {
			for (int i = 0; i < OperationsRaw.Count; i++)
			{
				T sh = OperationsRaw[i];
				if (sh != null)
					sh.ParseFatMethod(AttributesFromString, EmptyAssignment, SetParameter);
			}
		}
	}
}
