namespace FlexCel.Report
{
	using FlexCel.Core;

#if (COMPACTFRAMEWORK)
#else
#if (!FRAMEWORK30)
	using System.Security.Permissions;
#endif
#endif


	internal class Resizer : ResolveOptions
	{

		internal DisplayHelper IsMono;

		internal Resizer(string name, TOneCellValue hAlign, DisplayHelper display)
			: base(name, TValueType.FormatCell, -1)
		{
			IsMono = display;
		}

		internal static Resizer IsDBNull(string name, TOneCellValue hAlign, DisplayHelper display)
		{
				return new Resizer(name, hAlign, display);
		}

		protected override void DumpOptions(int left, int top, int right, int bottom, ExecutionState ExecutionState)
		{
			if (ExecutionState.MinSpin != null) ExecutionState.MinSpin.EnqueueSend(IsMono);
			base.DumpOptions(left, top, right, bottom, ExecutionState);
		}
	}
}
