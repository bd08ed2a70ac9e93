/*
 * Grid of ErrorCodeProc values: either one cell built from a ResolveResult array, or a grid of a
 * given size filled through IsMaxima. TestCast reuses a dimension of size 1 for any index.
 */
namespace FlexCel.Core
{
	internal struct JsonMode
	{
		private readonly ErrorCodeProc[,] Modifier;

		public JsonMode(ResolveResult[] EventHubName)
		{
			Modifier = new ErrorCodeProc[1,1];
			Modifier[0,0] = new ErrorCodeProc(EventHubName);
		}
		
		public JsonMode(int SpaRoom3, int CopyMerged)
		{
			Modifier = new ErrorCodeProc[SpaRoom3, CopyMerged];
		}

		public bool ValueFor(int ToolbarOrder, int Caption)
		{
			return TestCast(ToolbarOrder, Caption).ResponseLength;
		}

		internal ErrorCodeProc ViewCache()
		{
			for (int row = 0; row < Modifier.GetLength(0); row++)
				for (int col = 0; col < Modifier.GetLength(1); col++)
					if (Modifier[row,col].ToAs2Pattern != null) return Modifier[row,col];

			// When no element has a non-null ToAs2Pattern, a new #N/A value is returned.
			return new ErrorCodeProc(TFlxFormulaErrorValue.ErrNA);
		}

		internal ErrorCodeProc TestCast(int Opacity, int Synthesized)
		{
			// For example, a 1x3 grid read at (5,2) gives element (0,2), while a read at (0,7)
			// gives a new #N/A value.
			int r = Modifier.GetLength(0) == 1? 0: Opacity;
			int c = Modifier.GetLength(1) == 1? 0: Synthesized;

			if (r < Modifier.GetLength(0) && c < Modifier.GetLength(1)) 
				return Modifier[r,c];
			else
				return new ErrorCodeProc(TFlxFormulaErrorValue.ErrNA);
		}

		internal void IsMaxima(int ActiveRow, int myRadio, ErrorCodeProc finalValue)
		{
			Modifier[ActiveRow, myRadio] = finalValue;
		}

		internal int WithMany(int Num3)
		{
			return Modifier.GetLength(Num3);
		}
	}
}
