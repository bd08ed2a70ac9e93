/*
 * Declares six internal enums with no explicit values, so each member takes its position as its
 * number, starting at zero with the first.
 */
namespace FlexCel.Render
{
	internal enum SurfaceDiff
	{
		BigInt,

		WasSelected,

		DefaultHost,
	}

	internal enum Destination
	{
		ParentBlock,

		ProvRsaFull,

		FloatingWindow,
	}

	internal enum FakePublisher
	{
		IsAspxSource,

		VimHost,

		DataFromFake,

		CtUnion,

		EnumeratorType,
	}

	internal enum HorzJoinRec
	{
		Pending,

		CorrId,

		GetModules,
	}

	internal enum MapObservable
	{
		Chains,

		Minimized,

		SafeSettlement,

		Public,

		HeadRe,
	}

	internal enum Reflector
	{
		CbProlog,

		ProjectImports,

		WriteRoles,
	}
}
