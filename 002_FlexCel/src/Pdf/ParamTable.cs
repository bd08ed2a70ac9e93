using FlexCel.Core;

#nullable disable

namespace FlexCel.Pdf
{
    internal class ParamTable : OutRec
    {
        SpritedCss[] MultiFactor;

		/// <summary>
		/// Must be called before BoolComplex or WarningEnable, which index into this array.
		/// </summary>
		internal void SetAssign(int MessageFactory)
		{
		    MultiFactor = new SpritedCss[MessageFactory];
		}

		internal void BoolComplex(int Sources, UpdateCommand IsCData)
		{
		    MultiFactor[Sources].IdCounter = IsCData;
		}

		internal void WarningEnable(int BuiltinType, UpdateCommand MinCount)
		{
		    MultiFactor[BuiltinType].EscapeChar = MinCount;
		}

		/// <summary>
		/// Returns false when the first glyph is not covered or the earlier glyph cannot be found,
		/// leaving the input untouched.
		/// </summary>
		public override bool GetJsonText(MailService Discriminator, OneExtension ThreadName, int CANCELLED, int[] Instagram, int Secondaries, CloudsEffect HasBounds, ushort Scores)
		{
		    int i = Previous.EchoEntry(Discriminator.GetIndexer(0));

			if (i < 0 || i >= MultiFactor.Length)
			{
				return false;
			}

			// Finds the earlier glyph that the flags in Scores do not skip; its position becomes
			// NewElement.
			if (!Discriminator.FromMemtable(HasBounds, Scores, out int NewElement))
				return false;
			int PrevIndex = Previous.EchoEntry(Discriminator.GetIndexer(NewElement));
			if (PrevIndex < 0 || PrevIndex >= MultiFactor.Length) return false;
			// The pair is handled from the first glyph and from NewElement, with the glyph at
			// NewElement mapped through Instagram.
			MultiFactor[PrevIndex].EscapeChar.ReadMapping(MultiFactor[i].IdCounter, Discriminator, CryptoKeyRow.CanBeCloned(Discriminator.GetIndexer(NewElement), Instagram), Secondaries, NewElement);

			return true;
		}
    }
}
