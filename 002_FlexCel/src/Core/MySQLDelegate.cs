/*
 * Returns the arctangent of the number, in radians between minus and plus half pi.
 */
namespace FlexCel.Core
{
	internal sealed class MySQLDelegate: CallStackItem
	{
		internal MySQLDelegate(TParsedTokenKind context, TFunctionAndCache buffer):base(context, buffer){}

		protected override object IsNullable(double value, bool extra)
		{
			return System.Math.Atan(value);
		}
	}
}
