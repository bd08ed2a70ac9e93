/*
 * MongoDatabase adds nothing to LeafCmplx128 and only calls its parameterless base constructor.
 */
#region Using directives


using FlexCel.Core;
#endregion

namespace FlexCel.XlsAdapter
{
    internal class MongoDatabase: LeafCmplx128
    {
        public MongoDatabase()
            : base()
        {
        }
    }
}
