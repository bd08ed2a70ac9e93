/*
 * A TableInfo variant in which each call fills one column of the result, given by its first
 * argument, with a single column picked from a range or array. The column is chosen by a one-based
 * index, and negative indexes count from the right.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class OcticonImage: TableInfo
	{
		#region Constructors
		internal OcticonImage(int DataTypeId, TParsedTokenKind TabIndex, TFunctionAndCache IsVisible):base(DataTypeId, TabIndex, IsVisible){}
		#endregion

		protected override object[,] HeaderValueFor(int InReceive, int ReadMore, int IsPartialOnly)
		{
			// The middle count is not used; the result has InReceive rows and IsPartialOnly
			// columns.
			return new object[InReceive, IsPartialOnly];
		}

		protected override TFlxFormulaErrorValue LoadModuleFile(int ArchiveEvery, int NextMarker, object[,] CheckpointTag, TFormulaCellContext CONFUSED, TEvaluationId SortBy, TEvalState OAuthConsumers, TCellRef Schedules, TCellRef RedirectTo)
		{
			// Index 0, or an index larger in size than the range width, gives ErrValue.
			if (NextMarker == 0 || Math.Abs(NextMarker) > RedirectTo.Scrollable - Schedules.Scrollable + 1)
				return TFlxFormulaErrorValue.ErrValue;

			// For range columns 3 to 7: index 2 gives 4, -1 gives 7 and -5 gives 3.
			int Client = NextMarker > 0 ? Schedules.Scrollable + NextMarker - 1 : RedirectTo.Scrollable + NextMarker + 1;
			for (int r = 0; r < RedirectTo.GetterRole - Schedules.GetterRole + 1; r++)
				CheckpointTag[r, ArchiveEvery] = Schedules.Defaulto.Adjust(Schedules.FireMethod, Schedules.GetterRole + r, Client, -1, OAuthConsumers, SortBy);

			return (TFlxFormulaErrorValue)255;
		}

		protected override TFlxFormulaErrorValue ValidateYear(int HostScreen, int ViewType, object[,] CamelCased, object[,] IsImported)
		{
			if (ViewType == 0 || Math.Abs(ViewType) > IsImported.GetLength(1)) return TFlxFormulaErrorValue.ErrValue;

			// Zero-based here: with 5 columns, index 2 gives 1 and -1 gives 4.
			int Cli = ViewType > 0 ? ViewType - 1 : IsImported.GetLength(1) + ViewType;
			for (int l = 0; l < IsImported.GetLength(0); l++) CamelCased[l, HostScreen] = IsImported[l, Cli];

			return (TFlxFormulaErrorValue)255;
		}
	}
}
