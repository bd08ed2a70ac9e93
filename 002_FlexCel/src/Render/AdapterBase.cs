using FlexCel.Core;
#if (MONOTOUCH || ANDROID)
using FlexCel.Mobile;
#else


#endif

#pragma warning disable 1591

namespace FlexCel.Render
{
    internal class AdapterBase : PaintBrushTool
	{
        [Borrower]
		private readonly TUIImage Complete;
		private readonly THtmlImageFormat FalseRole;

        internal AdapterBase(TUIImage FooValueBar, THtmlImageFormat MyAddress)
		{
            Complete = FooValueBar;
			FalseRole = MyAddress;
		}

        protected override void ClearNextWrite(System.IO.Stream CallLocation)
		{
            Complete.Save(CallLocation, ScopeDocument.NewPartition(FalseRole));
		}
	}
}
