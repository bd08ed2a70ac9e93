/*
 * Copies a JoinRec, rebuilding PositionStack slot by slot through each SessionState's
 * AddOverrides.
 */
namespace FlexCel.XlsAdapter
{
	internal class JoinRec 
	{
		internal SessionState[] PositionStack;

		internal JoinRec FindCombiner()
		{
			var Path = new JoinRec();
			
			// A null PositionStack yields a copy whose PositionStack also stays null.
			if (this.PositionStack == null) return Path;

			Path.PositionStack = new SessionState[this.PositionStack.Length];
			for (int Neighbor = 0; Neighbor < this.PositionStack.Length; Neighbor++)
			{
                Path.PositionStack[Neighbor] = this.PositionStack[Neighbor].AddOverrides();
			}


			return Path;
		}
	}
}
