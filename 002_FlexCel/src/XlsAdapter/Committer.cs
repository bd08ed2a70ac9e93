/*
 * Builds an eight-byte HexFixture payload with 449 at offset 0 and a long value at offset 4. It
 * also writes a separate twelve-byte block that ends in a number chosen by TRecalcVersion. Offset
 * 0 must be stamped before the value is stored, so the constructor calls OnInlineType first, and
 * the MoveLayerDown setter reallocates and restamps a missing or short array. Reading a short
 * array gives 0 instead of failing.
 */
namespace FlexCel.XlsAdapter
{
    internal class Committer: HexFixture
    {
		public const int Elemtype = 8;

		internal Committer(int KeyString, byte[] SelectKeyword, BindingInit IsLarge):base(KeyString, SelectKeyword, IsLarge){ }

		public Committer(long DefaultAccents)
			:base(449, new byte[Committer.Elemtype], null) 
		{
			OnInlineType();
			MoveLayerDown = DefaultAccents;
		}

		public long MoveLayerDown
		{
			get
			{
				if (GrfStateBits == null ||	GrfStateBits.Length < Committer.Elemtype)
				{
					return 0;
				}

				return TestMapByte(4);
			}
			set
			{
				if (GrfStateBits == null || GrfStateBits.Length < Committer.Elemtype)
				{
					GrfStateBits = new byte[Committer.Elemtype];
					OnInlineType();
				}

				InsertAsRight(4, value);				
			}
		}
		
		private void OnInlineType()
		{
			TestDistinctId(0, 449);
		}

		internal static void InsertEntity(JReMatcher ResourceLoader, CompletionData MaxLevel, FlexCel.Core.TRecalcVersion WebsiteUrl)
		{
			// Offsets 0, 2 and 4 receive 449, 8 and 449, and the number from CouldBeJson goes at
			// offset 8, which fills all 12 bytes.
			byte[] data = new byte[12];
			FlexCel.Core.ChildDto.PopLast(data, 0, 449);
			FlexCel.Core.ChildDto.PopLast(data, 2, 8);
			FlexCel.Core.ChildDto.PopLast(data, 4, 449);
			FlexCel.Core.ChildDto.AddAfterSelf(data, 8, CouldBeJson(WebsiteUrl));
		
			ResourceLoader.GenericMethod(data, data.Length);
		}
		
		public static long CouldBeJson(FlexCel.Core.TRecalcVersion Street2)
		{
			// Example: Excel2010 yields 145621, and LatestKnownExcelVersion shares the Excel2021
			// value. AlwaysRecalc, SameAsInputFile and unlisted values go to ThrowException with
			// ErrInternal, and 0 is returned only if that call comes back.
			switch (Street2)
			{
				case FlexCel.Core.TRecalcVersion.AlwaysRecalc:
				case FlexCel.Core.TRecalcVersion.SameAsInputFile:
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
					break;

				case FlexCel.Core.TRecalcVersion.Excel2003:
					return 114210;

				case FlexCel.Core.TRecalcVersion.Excel2007:
					return 125725;

				case FlexCel.Core.TRecalcVersion.Excel2010:
					return 145621;

				case FlexCel.Core.TRecalcVersion.Excel2013:
					return 152511;

				case FlexCel.Core.TRecalcVersion.Excel2016:
					return 171027;

				case FlexCel.Core.TRecalcVersion.Excel2019:
					return 179021;

				case FlexCel.Core.TRecalcVersion.LatestKnownExcelVersion:
				case FlexCel.Core.TRecalcVersion.Excel2021:
				case FlexCel.Core.TRecalcVersion.Excel2023:
					return 191029;

				default:
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
					break;
			}
			return 0;
		}
	}
}
