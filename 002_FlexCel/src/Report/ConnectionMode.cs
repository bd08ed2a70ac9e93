/*
 * Gathers ServiceBuilder operations in insertion order, exposes their count and indexed access,
 * and reorders them in place when InternList sorts with a TAutofitInfo comparer, so callers that
 * read by index after sorting see the comparer's order rather than the order of adding.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.Report
{
    /// <summary>
    /// Collects pending operations so they can be sorted with TAutofitInfo before running.
    /// </summary>
    internal class ConnectionMode
    {
        private readonly List<ServiceBuilder> FDeleteOperations;

        internal ConnectionMode()
        {
            FDeleteOperations = new List<ServiceBuilder>();
        }

        internal void IListSmokeTest(ServiceBuilder FullText)
        {
            FDeleteOperations.Add(FullText);
        }

        internal int RotateZoom
        {
            get
            {
                return FDeleteOperations.Count;
            }
        }

        internal ServiceBuilder this[int Count]
        {
            get
            {
                return FDeleteOperations[Count];
            }
        }

        internal void InternList()
        {
            TAutofitInfo Comparer = new TAutofitInfo();
            // Sorts in place; List.Sort is not stable, so items the comparer treats as equal may
            // change places.
            FDeleteOperations.Sort(Comparer);
        }
    }
}
