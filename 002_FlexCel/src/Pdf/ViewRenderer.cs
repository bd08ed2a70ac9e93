/*
 * Dispatches font data, font folder and font embedding requests to handlers held in two RestFnImpl
 * holders, one per instance and one static that all instances share, passing Background as the
 * sender. The boolean checks report whether either holder has the relevant handler, and each
 * dispatcher tries the instance handler before the static one.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Holds the font event handlers of a document and the global ones, and calls them when font data,
    /// a font folder or font embedding information is needed.
    /// </summary>
    internal class ViewRenderer
    {
        /// <summary>
        /// Passed as the sender to every handler call.
        /// </summary>
        [FlexCel.Core.EventMapTable]
        internal object Background;

        internal RestFnImpl XWPFNamespace;

        /// <summary>
        /// Static, so handlers set here are consulted by every ViewRenderer after its own.
        /// </summary>
        internal static RestFnImpl Unescape = new RestFnImpl();

        public ViewRenderer(object aSender)
        {
            Background = aSender;
            XWPFNamespace = new RestFnImpl();
        }

        internal bool EndMethod()
        {
            return Unescape.HasIdIndex != null || XWPFNamespace.HasIdIndex != null;
        }
        internal void AddAfterStart(GetFontDataEventArgs e)
        {
            if (XWPFNamespace.HasIdIndex != null)
            {
                XWPFNamespace.HasIdIndex(Background, e);
                // The static handler runs only if the instance one is absent or leaves e.Applied
                // false.
                if (e.Applied) return;
            }
            if (Unescape.HasIdIndex != null)
            {
                Unescape.HasIdIndex(Background, e);
                if (e.Applied) return;
            }
        }

        internal bool ExtensionTest2()
        {
            return Unescape.INDENT != null || XWPFNamespace.INDENT != null;
        }

        internal void AllProperties(GetFontFolderEventArgs e)
        {
            if (XWPFNamespace.INDENT != null)
            {
                XWPFNamespace.INDENT(Background, e);
                if (e.Applied) return;
            }
            if (Unescape.INDENT != null)
            {
                Unescape.INDENT(Background, e);
                if (e.Applied) return;
            }
        }

        internal bool AddParameter()
        {
            return Unescape.StateCounter != null || XWPFNamespace.StateCounter != null;
        }

        internal void ReadCol(FontEmbedEventArgs e)
        {
            // Unlike the other dispatchers, the first handler present runs alone, with no
            // e.Applied check.
            if (XWPFNamespace.StateCounter != null)
            {
                XWPFNamespace.StateCounter(Background, e);
                return;
            }

            if (Unescape.StateCounter != null)
            {
                Unescape.StateCounter(Background, e);
                return;
            }
        }

        /// <summary>
        /// The instance setting wins unless it is Ignore; then the static one is used, with Ignore
        /// as the final fallback.
        /// </summary>
        public TPdfFontFolderNotFoundAction XriResolver
        {
            get
            {
                if (XWPFNamespace.LogsDirectory != TPdfFontFolderNotFoundAction.Ignore)
                    return XWPFNamespace.LogsDirectory;

                if (Unescape.LogsDirectory != TPdfFontFolderNotFoundAction.Ignore)
                    return Unescape.LogsDirectory;

                return TPdfFontFolderNotFoundAction.Ignore;
            }
        }
    }
}
