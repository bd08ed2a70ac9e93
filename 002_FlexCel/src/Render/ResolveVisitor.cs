/*
 * Keeps a text writer together with a string and a TryStatement slot, reports the writer's
 * encoding, and disposes the writer once the owner is finished with it.
 */
using System.IO;
using System.Text;

namespace FlexCel.Render
{
    internal class ResolveVisitor
    {
        public string StubFullUrl;
        public TextWriter Version1MD5;
        public TryStatement YyTable;
        
        public ResolveVisitor()
        {
            YyTable = null;
        }

        public ResolveVisitor(TextWriter writer, string url)
        {
            YyTable = null;
            StubFullUrl = url;
            Version1MD5 = writer;
        }


        public Encoding MessageId
        {
            get
            {
                return Version1MD5.Encoding;
            }
        }
        /// <summary>
        /// Clearing the field after disposal makes a second call do nothing; MessageId needs a
        /// writer, so read it before calling this.
        /// </summary>
        internal void TestGenerate()
        {
            if (Version1MD5 != null) Version1MD5.Dispose();
            Version1MD5 = null;
        }
    }
}
