/*
 * Builds an n-by-n identity matrix, truncating n first, so 3.9 gives a 3×3 matrix. A value above
 * 1000 returns #N/A, and a size below 1 after truncation, such as 0.5, returns #VALUE!.
 */
namespace FlexCel.Core
{
	#region LanguagePack
	sealed class IsMatch : TUnaryNumberFunction
	{
		internal IsMatch(TParsedTokenKind aNonSerialized, TFunctionAndCache aDispatcher): base(aNonSerialized, aDispatcher){}

		protected override object MinusKey1(double ContainerPort, bool Option)
		{
			if (ContainerPort > 1000) return TFlxFormulaErrorValue.ErrNA;
			int size = (int)ContainerPort;
			if (size <= 0) return TFlxFormulaErrorValue.ErrValue;

			object[,] ret = new object[size, size];

			for (int row = 0; row < size; row++)
				for (int col = 0; col < size; col++)
				{
					if (row == col) ret[row, col] = 1.0;
					else ret[row, col] = 0.0;
				}

			return ret;
		}
	}
	#endregion
}
