/*
 * Maps names to JobKey values, with a list of names that stays null until IgnoreRequest creates
 * it.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal sealed class RequestResult : Dictionary<string, JobKey>
    {
        internal List<string> UseProxy;

        public RequestResult()
        {
        }

        internal void IgnoreRequest()
        {
            // Replaces any earlier list, dropping the names it held.
            UseProxy = new List<string>();
        }
    }
}
