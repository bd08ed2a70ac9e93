/*
 * List of THtmlTag items carrying two boolean flags; CreateKeyInput returns the items as a new
 * array.
 */
namespace FlexCel.Core
{
    internal sealed class ToolBoxWidget : System.Collections.Generic.List<THtmlTag>
    {
        internal bool HostBrowser;
        internal bool Implementation;

        internal THtmlTag[] CreateKeyInput()
        {
            return ToArray();
        }
    }
}
