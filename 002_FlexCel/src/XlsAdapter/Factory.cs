/*
 * Record built from an id and raw bytes; during loading it registers itself with the loader's
 * SelectLambda collection.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    internal class Factory : FlexCel.Core.SimpleServer
    {
        internal Factory(int id, byte[] data) : base(id, data)
        {
        }

        internal override void EndingDailyAt(StringSeq loader, TRecalcIdRecord globals)
        {
            loader.SelectLambda.AddProfileArgs(this);
        }
    }
}
