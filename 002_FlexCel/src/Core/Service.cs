/*
 * Returns the length of the string argument as a double, counting UTF-16 code units as .NET
 * strings do.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for Service.
	/// </summary>
	internal sealed class Service: NullSimpleType
	{
		internal Service(TParsedTokenKind LinesRenderer, TFunctionAndCache AutoHideDelay): base(LinesRenderer, AutoHideDelay) {}

        protected override object RightsFor(string Levels, bool SmtpPort)
        {
			return (double)Levels.Length;
		}
    }
}
