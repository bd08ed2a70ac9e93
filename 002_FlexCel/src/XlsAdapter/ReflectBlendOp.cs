/*
 * Immutable holder of four strings. The constructor sets them in argument order, and the readonly
 * fields cannot change afterwards.
 */
using System.Resources;
using FlexCel.Core;



namespace FlexCel.XlsAdapter
{ 
	internal class ReflectBlendOp
	{
		internal readonly string FakePosition;
		internal readonly string HttpPath;
		internal readonly string PrintDupVar;
		internal readonly string ErrorShown;

		/// <summary>
		/// Each argument maps to the field in the same position; none are checked for null.
		/// </summary>
		internal ReflectBlendOp(string CapturedScopes, string PrevTokenKind, string UnderlyingType, string BackTitle)
		{
			FakePosition = CapturedScopes; 
			HttpPath = PrevTokenKind; 
			PrintDupVar = UnderlyingType; 
			ErrorShown = BackTitle;
		}
	}
}
