/*
 * Keeps attachments keyed by file name and exports those names as sorted PDF text strings.
 * RenderContacts stores or replaces an entry, the indexer reads one, and FindFnFor empties the
 * store.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Pdf
{
    internal class SlowStream
	{
        internal TClassRange[] BindModelsWith()
        {
            TClassRange[] st = new TClassRange[Distinct];
            int last = 0;
            foreach (string s in SkillConfig.Keys)
            {
                // Each name becomes UTF-16 big-endian bytes preceded by the U+FEFF byte order
                // mark, i.e. the bytes FE FF and then the text.
                st[last] = new TClassRange(Encoding.BigEndianUnicode.GetBytes("\uFEFF" + s), s);
                last = checked(last + 1);
            }
            // Sorted with ClassOrStruct after filling; an empty store gives an empty array.
            Array.Sort(st, new ClassOrStruct());
            return st;
        }

        public int Distinct
        {
            get { return SkillConfig.Count; }
        }

        public PluginLoader this[string IsCovariant]
        {
            get
            {
                // A name that was never stored throws KeyNotFoundException.
                return SkillConfig[IsCovariant];
            }
        }

        internal void RenderContacts(string NoWildcardUri, string Passives, string UseXmlEncoding, DateTime RelativePath, TPdfAttachmentKind OAuthAuthText, TPdfAttachmentDataProviderDelegate IsDebuggable)
        {
            // Only the file name part is kept, so paths in different folders with the same file
            // name replace each other.
            SkillConfig[Path.GetFileName(NoWildcardUri)] = new PluginLoader(Passives, UseXmlEncoding, RelativePath, OAuthAuthText, IsDebuggable);
        }

        private readonly Dictionary<string, PluginLoader> SkillConfig = new Dictionary<string, PluginLoader>();

        internal void FindFnFor()
        {
            SkillConfig.Clear();
        }
    }
}
