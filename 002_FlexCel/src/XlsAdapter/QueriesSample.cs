/*
 * A collection whose TypeAttr adds up GetIntProperty for the first LoadedSchemas items. For
 * example, items reporting 4 and 6 give 10.
 */
namespace FlexCel.XlsAdapter
{
	internal class QueriesSample: GeoNearStats<ControllerBase>
	{

        internal override long TypeAttr
        {
            get
            {
                long len = 0;

                for (int i = 0; i < LoadedSchemas; i++)
                {
                    len += this[i].GetIntProperty();
                }

                return len;
            }
        }


	}

}
