/*
 * A plain pair of two public strings, set from the constructor's arguments in matching order.
 */
using System.Data.Common;
using System.Linq.Expressions;

namespace FlexCel.Report
{
    internal struct ExitStatement
    {
        public string MinBackoff;
        public string SslStream;
        public ExitStatement(string Deletejob, string Posted)
        {
            this.SslStream = Posted;
            this.MinBackoff = Deletejob;
        }
    }
}
