/*
 * Writes a token name, the ProgramStart number and a space, then passes an id to
 * MvxTraceLevel.GetMember.
 */
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal abstract class HashSet
	{
		protected int ProgramStart;
		protected int IdPropertyName;
		#region Tokens
		private readonly TPdfToken MyImmortal;
		#endregion
		protected HashSet(int SpaFacial, TPdfToken CurLength)
		{
			ProgramStart = SpaFacial;
			MyImmortal = CurLength;
		}

		public void Substitute1(AddNoiseEffect Relatives, StringPair UserState)
		{
			DatabaseSchema.IsJsonType(Relatives, SizeOf.CreateMiniNode(MyImmortal) + ProgramStart.ToString(CultureInfo.InvariantCulture) + " ");
			// IdPropertyName starts at 0, so the first call takes an id from UserState.ConvertTime
			// and every later call reuses it.
			if (IdPropertyName <= 0)
			{
				IdPropertyName = UserState.ConvertTime();
			}
			MvxTraceLevel.GetMember(Relatives, IdPropertyName);
		}

	}
}
