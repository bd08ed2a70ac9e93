/*
 * Gives the partial XlsData class a public parameterless constructor that does nothing itself.
 */
using System.Resources;

namespace FlexCel.Resources
{
    partial class XlsData
    {
        public XlsData()
        {

        }
    }
}
