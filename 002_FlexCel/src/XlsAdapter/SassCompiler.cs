using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Adds no behaviour; only fixes the record kind by type.
	/// </summary>
	internal class SassCompiler : Issue504 
	{
		internal SassCompiler(int ArgTypes, byte[] CamelCase, Harness FooterView): base(ArgTypes, CamelCase, FooterView) {}
	}
}
