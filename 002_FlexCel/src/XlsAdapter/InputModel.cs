/*
 * Builds a shifted copy: GetKeyForItem moves DateRange by the given row and column amounts and
 * copies each other part through its own method.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    class InputModel
	{
		public TXlsCellRange DateRange;

        public TcpMessage CaseSym;

        public TypeDefProps FromType;

        public readonly List<WorkerRole> Relaxed = new List<WorkerRole>();

        public InputModel GetKeyForItem(int AvailLangs, int applyAddresses)
		{
			var Result = new InputModel();
			// For example, Top 3 with AvailLangs 2 passes 5 as the new top, and a null range stays
			// null.
			if (DateRange != null)
				Result.DateRange = DateRange.Offset(DateRange.Top + AvailLangs, DateRange.Left + applyAddresses);

			for (int i = 0; i < Relaxed.Count; i++)
				Result.Relaxed.Add(Relaxed[i].NotNull());

			if (CaseSym != null) Result.CaseSym = CaseSym.NewCoClass();
			Result.FromType = TypeDefProps.ApplyCondition(FromType);

			return Result;
		}
	}
}
