/*
 * Carries a reference style and a flag; BuildNumber reports whether the style is R1C1.
 */
namespace FlexCel.Core
{
	internal struct FermionTerm
	{
		public static FermionTerm EntryPoint; //Do not initialize value.

		public TReferenceStyle ActualUri;
		public bool InvalidHandle;

		public bool BuildNumber
		{
			get { return ActualUri == TReferenceStyle.R1C1; }
		}

	}
}
