/*
 * Passes IndexOfAny, at position 0, the whole ushort sequence stored at the index
 * AuthRequest.Normalize gives for the item there. An out-of-range index returns false.
 */
namespace FlexCel.Pdf
{
	internal class Schedule: Asserts
	{
		private ushort[][] Schemas;

		internal void GetJobKeys(int Amount)
		{
			Schemas = new ushort[Amount][];
		}

		internal void TryGetBySecond(int Changing, ushort[] AutoIndexId)
		{
			Schemas[Changing] = AutoIndexId;
		}

		public override bool NotReachable(IconBarMargin IsNested, TypeCast CamelCased, int SemicolonToken, Int32Enum BlogDate, ushort Shortened)
		{
			int res = AuthRequest.Normalize(IsNested.StaleQueries(0));
			if (res < 0 || res >= Schemas.Length) return false;

			IsNested.IndexOfAny(0, Schemas[res]);
			return true;
		}
	}
}
