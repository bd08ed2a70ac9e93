namespace FlexCel.Core
{
	/// <summary>
	/// Selects which drawing framework to use internally in FlexCel for Drawing, Text Measures and Image format detection.
	/// </summary>
	public enum FlexCelGraphicFramework
	{

		/// <summary>
		/// Uses the SkiaSharp framework for everything. It should be present by default when using <see href="https://docs.microsoft.com/en-us/aspnet/core/?view=aspnetcore-3.1">ASP.NET Core</see>. For .NET framework, you need the <a href="https://www.nuget.org/packages/SkiaSharp.Views.Desktop">SkiaSharp.Views.Desktop</a> nuget.
		/// </summary>
		SkiaSharp = 0,

		/// <summary>
		/// This option uses your native hosting environment drawing framework.  On Linux, you need the libgdiplus framework installed, which contains the System.Drawing implementation. On <a href="https://docs.microsoft.com/en-us/dotnet/desktop/winforms/overview/">.NET framework</a> or <a href="https://learn.microsoft.com/en-us/dotnet/desktop/wpf/overview/">.NET Desktop</a> there is no additional requirement.
		/// </summary>
		Native = 1
	}
}
