/*
 * Role-map callback that writes into the CatchClause it was built with, as used by
 * Type1Point1.ReadTag.
 */
namespace FlexCel.Pdf
{
    #region Using Directives

    using System.Diagnostics.CodeAnalysis;
    #endregion


    #region SimpleServer
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
    internal class SimpleServer : IPdfRoleTag
    {
        private CatchClause Provable;

        public SimpleServer(CatchClause IsSpecialCss)
        {
            this.Provable = IsSpecialCss;
        }

        public void AddRole(string CamelCaseText, string RequestId)
        {
            // Writes two names. For example, AddRole("A", "B") writes "/A/B".
            FancyReader.CreateDirsTest(this.Provable, "/" + CamelCaseText + "/" + RequestId);
        }
    }
    #endregion
}
