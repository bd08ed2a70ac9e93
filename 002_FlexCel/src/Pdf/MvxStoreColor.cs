/*
 * Base for a numbered resource that writes its prefix token and id to a writer. It takes an id
 * from xref.JValueEquals once and then reuses it.
 */
using System.Globalization;

namespace FlexCel.Pdf
{
    internal abstract class MvxStoreColor
    {
        protected int CurrentValue;
        protected int GreaterThan;
        private readonly TPdfToken PrefixToken;

        protected MvxStoreColor(int id, TPdfToken prefixToken)
        {
            CurrentValue = id;
            PrefixToken = prefixToken;
        }

        /// <summary>
        /// Writes the prefix and id followed by a space, then passes the stored id to
        /// Refund.ProcessBundles.
        /// </summary>
        public void HasAlias(AbstractParser writer, LayerActions xref)
        {
            ChaserCaughtUp.CreateKeyInput(writer,
                CommandBinder.GetAccessToken(PrefixToken) + CurrentValue.ToString(CultureInfo.InvariantCulture) + " ");
            // GreaterThan is 0 until the first call, so JValueEquals runs only once per instance
            // and later calls reuse the same id.
            if (GreaterThan <= 0)
                GreaterThan = xref.JValueEquals();
            Refund.ProcessBundles(writer, GreaterThan);
        }
    }
}
