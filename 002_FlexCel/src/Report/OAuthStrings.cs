/*
 * Holds a name, a value type and a position, and evaluates itself into a shared setup object.
 * FindForwarder and ShouldEndWith both look up an entry by name through setup.MD5Hash before
 * anything else. They then run an overridable hook that resets the setup's value and sets its
 * type. Finally they copy the value the hook left into that entry and call ReachBarrier.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	[Alias("Object", "TReportValue")]
	internal class OAuthStrings: IDisposable
	{
		#region Private Fields
		internal TValueType InternalIpCmd;
		internal int Keyvals;
		internal string CbSaveRegs;
		#endregion

		internal OAuthStrings(string name, TValueType valueType, int position)
		{
			CbSaveRegs = name;
			InternalIpCmd = valueType;
			Keyvals = position;
		}

		/// <summary>
		/// Returns null when setup.MD5Hash is null, so callers skip the copy step.
		/// </summary>
		private FlexCel.Core.BehaviorSearch DualIdentifier(MvxStoreSetup setup)
		{
			FlexCel.Core.BehaviorSearch search = null;
			if (setup.MD5Hash != null)
			{
				search = setup.MD5Hash.GetStringValue(CbSaveRegs, setup.VarianceMask);
				setup.MD5Hash.TestPolygon3D();
			}
			return search;
		}

		internal void GetSingleton(MvxStoreSetup setup)
		{
			// Clearing the value first means the base hook yields null unless an override sets
			// one.
			setup.VarianceMask = null;
			setup.GatewayTimeout = InternalIpCmd;
		}

		protected virtual void PercentEncode(int row1, int col1, int row2, int col2, MvxStoreSetup setup)
		{
			GetSingleton(setup);
		}

		protected virtual void UnmapSimple(int row1, int col1, int row2, int col2, MvxStoreSetup setup)
		{
			GetSingleton(setup);
			// This path differs from PercentEncode only in leaving ErrNA as the result.
			setup.VarianceMask = TFlxFormulaErrorValue.ErrNA;
		}

		internal void FindForwarder(int row1, int col1, int row2, int col2, MvxStoreSetup setup)
		{
			FlexCel.Core.BehaviorSearch search = DualIdentifier(setup);
			PercentEncode(row1, col1, row2, col2, setup);
			// The lookup ran before the hook, so the entry gets the hook's value.
			if (search != null)
			{
				search.OrderBys = setup.VarianceMask;
				setup.MD5Hash.ReachBarrier();
			}
		}

		internal void ShouldEndWith(int row1, int col1, int row2, int col2, MvxStoreSetup setup)
		{
			FlexCel.Core.BehaviorSearch search = DualIdentifier(setup);
			UnmapSimple(row1, col1, row2, col2, setup);
			if (search != null)
			{
				search.OrderBys = setup.VarianceMask;
				setup.MD5Hash.ReachBarrier();
			}
		}

		internal virtual TOneCellValue GetTables(int row1, int col1, int row2, int col2, BirthDate context, int index)
		{
			return null;
		}

		internal virtual TOneCellValue JobDeleted()
		{
			// Passes zeros and a null context; the base GetTables returns null.
			return GetTables(0, 0, 0, 0, null, 0);
		}

		internal virtual PanoramaTile VisitUnary()
		{
			return null;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
