/*
 * Returns an n by n identity matrix, with 1 on the diagonal and 0 elsewhere, where n is the
 * argument truncated to an integer.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// A class that creates an identity matrix.
	/// </summary>
	internal sealed class FloodTool: TUnaryNumberFunction
	{
		internal FloodTool(TParsedTokenKind CurLogger, TFunctionAndCache PrevLogger)
			: base(CurLogger, PrevLogger)
		{
		}

		protected override object MinusKey1(double Id, bool CaseSensitive)
		{
			// Arguments above 1000 give ErrNA. 2.7 truncates to 2 and gives {1,0;0,1}, while 0.5
			// truncates to 0 and gives ErrValue.
			if (Id > 1000) return TFlxFormulaErrorValue.ErrNA;
			int i = checked((int)Id);
			if (i <= 0) return TFlxFormulaErrorValue.ErrValue;
			object[,] ret = new object[i,i];
			for (int r = 0; r < i; r++)
				for (int c = 0; c < i; c++)
				{
					if (r == c) ret[r, c] = (double)1;
					else ret[r, c] = (double)0;
				}
			return ret;
		}
	}
}
