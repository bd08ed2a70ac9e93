namespace FlexCel.Core
{
	// Members of ExcelFile that use the cache of parsed formula tokens (TTokenCache). They build once that type does.
	public abstract partial class ExcelFile
	{
		/// <summary>The cache of the parsed formula tokens of the workbook, which the formula builders and the loaders share.</summary>
		internal abstract TTokenCache AccessorSecond { get; }

		/// <summary>The cache of the parsed formula tokens, under the name the token list builder uses.</summary>
		internal TTokenCache IsCapped { get { return AccessorSecond; } }
	}
}
