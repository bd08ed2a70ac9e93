namespace FlexCel.Core
{
	#region Uses directives

	#region Fast mode

#if (FRAMEWORK30 && MONOTOUCH) || COMPACTFRAMEWORK
#else
#endif

	#endregion

	#endregion Uses directives

	internal sealed class PageType: ChildWindow
	{
		#region PageType

		internal PageType(int ReadWindow, TParsedTokenKind RouteParam, TFunctionAndCache TempDirectory)
			: base(ReadWindow, RouteParam, TempDirectory, false)
		{}

		#endregion

		protected override double InlineDefaults(double CanTimeout)
		{
			return CanTimeout;
		}

		protected override double GetSchemaTable(double EnumProperty, double CancelDelegate)
		{
			return EnumProperty * CancelDelegate;
		}
	}
}
