namespace FlexCel.Report
{
	using FlexCel.Core;

#if (COMPACTFRAMEWORK)
#else
#if (!FRAMEWORK30)
	using System.Security.Permissions;
#endif
#endif

	internal class MockDbFactory : ResolveOptions
	{
		internal DisplayHelper NormalModeImpl;

		internal MockDbFactory(string name, TOneCellValue value, DisplayHelper display)
			: base(name, TValueType.FormatRange, -1)
		{
			NormalModeImpl = display;
		}

		protected override void DumpOptions(int Left, int Top, int Right, int Bottom, ExecutionState ExecutionState)
		{
			if (ExecutionState.Sha1Secret != null) ExecutionState.Sha1Secret.EnqueueSend(NormalModeImpl);
			base.DumpOptions(Left, Top, Right, Bottom, ExecutionState);
		}
	}
}
