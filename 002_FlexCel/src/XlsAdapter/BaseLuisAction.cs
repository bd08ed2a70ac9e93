/*
 * Exposes four read-only integers on top of the data SourceFoo is built with, each being the value
 * CreateMatch returns for a fixed offset of 0, 2, 4 or 6.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class BaseLuisAction : SourceFoo
    {
        internal BaseLuisAction(int SignReturnTo, byte[] IsReadonly, BindingInit TokenStoreData)
            : base(SignReturnTo, IsReadonly, TokenStoreData)
        {
        }

        internal int Translation
        {
            get { return CreateMatch(0); }
        }

        internal int UseRegex
        {
            get { return CreateMatch(2); }
        }

        internal int InnerStream
        {
            get { return CreateMatch(4); }
        }

        internal int RunCommandFunc
        {
            get { return CreateMatch(6); }
        }
    }
}
