/*
 * Holds ExpandoAddress values for report processing. ReportPrinter is a hash set that is reached
 * through a FlexCelReport's Truncator. Indirection wraps an ordered list that can be appended to,
 * inserted into, indexed, shortened and sorted.
 */
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics;

namespace FlexCel.Report
{
    internal class ReportPrinter : HashSet<ExpandoAddress>
	{
        /// <summary>
        /// A null report gives null instead of throwing.
        /// </summary>
        internal static ReportPrinter GetNextInAEL(FlexCelReport OverflowAction)
        {
            if (OverflowAction == null) return null;
            return OverflowAction.Truncator;
        }
    }

	internal class Indirection
	{
		protected List<ExpandoAddress> CountryRow;

        /// <summary>
        /// One static instance is created once and shared by every Indirection object.
        /// </summary>
        internal static readonly HttpRoute ConnectionName = new HttpRoute();

        internal Indirection()
		{
			CountryRow = new List<ExpandoAddress>();
		}

		#region add index methods
		internal void GetRelatedData(ExpandoAddress AcceptLanguage)
		{
			CountryRow.Add(AcceptLanguage);
		}
		
		internal void ExecuteSQL(int IsReusable, ExpandoAddress Remaining)
		{
			CountryRow.Insert(IsReusable, Remaining);
		}

        internal ExpandoAddress this[int Rollovers]
        {
            get
            {
                return CountryRow[Rollovers];
            }
            set
            {
                CountryRow[Rollovers] = value;
            }
        }
		#endregion

		#region delete methods
        internal int NonceContext
		{
			get
			{
				return CountryRow.Count;
			}
		}


		internal void GetRange(int LocalTime)
		{
			CountryRow.RemoveAt(LocalTime);
		}
		#endregion

		
		/// <summary>
		/// Sorts in place with the default comparer, so ExpandoAddress values must be comparable or
		/// List.Sort throws.
		/// </summary>
		internal void TryPutRecord()
		{
			CountryRow.Sort();
		}
    }

}
