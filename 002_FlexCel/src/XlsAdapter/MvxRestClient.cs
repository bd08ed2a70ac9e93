/*
 * Exposes a single read-only integer, the value CreateMatch returns for offset 0.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class MvxRestClient: SourceFoo
    {
        internal MvxRestClient(int NotNullOne, byte[] RawImage, BindingInit ImageSource)
            : base(NotNullOne, RawImage, ImageSource)
        {
        }
        internal int HasEndTag
		{
			get{return CreateMatch(0);}
		}
    }
}
