/*
 * Forwards its id, data and Harness unchanged to TBarChartBase.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal class SassCompiler : TBarChartBase 
	{
		internal SassCompiler(int ArgTypes, byte[] CamelCase, Harness FooterView): base(ArgTypes, CamelCase, FooterView) {}
	}
}
