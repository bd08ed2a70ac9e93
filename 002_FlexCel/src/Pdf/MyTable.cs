using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Writes role map entries.
    /// </summary>
    internal class MyTable: IPdfRoleTag
	{
        /// <summary>
        /// Pdf to tag.
        /// </summary>
        [Borrower]
        private readonly PortFinder SetCache;

        public MyTable(PortFinder aRedPdf)
        {
            SetCache = aRedPdf;
        }

        /// <summary>
        /// Writes one role map pair as two names, for example "/Foo/P".
        /// </summary>
        public void AddRole(string s, string aRole)
        {
            _FILETIME.FromExpression(SetCache, "/" + s + "/" + aRole);
        }
    }
}
