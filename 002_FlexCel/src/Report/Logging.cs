/*
 * Pairs a MasterDto with a MyRequestModel, both given once to the constructor and exposed as
 * fields.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class Logging
    {
        internal MasterDto VanityUri;
        internal MyRequestModel FieldName;

        internal Logging(MasterDto IsClass, MyRequestModel Stateless)
        {
            VanityUri = IsClass;
            FieldName = Stateless;
        }
    }
}
