/*
 * Delete-column tag. When the result holder has a Transfer list, each evaluation appends a new
 * node built from FirstInWins + 1 and the stored node's two values. The base evaluation runs in
 * every case.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Marks a column to be deleted.
	/// </summary>
	internal class SubBar: DateFormat
	{
		private RegExNode Value;

		internal SubBar(string LastRow, TOneCellValue NextOne, RegExNode Node): 
            base(LastRow, TValueType.DeleteCol, -1)
		{
			Value = Node;
		}

		protected override void AfterScenario(int ClientApp, int FirstInWins, int BearerToken, int Params, CanAssignArray DroppedDups)
		{
			if (DroppedDups.Transfer != null)
			{
				RegExNode Props = new RegExNode(FirstInWins + 1, Value.KeyUpdates, Value.NewThreadState);
				DroppedDups.Transfer.DoSquare(Props);
			}
			
			base.AfterScenario(ClientApp, FirstInWins, BearerToken, Params, DroppedDups);
		}


	}
}
