/*
 * Holds a TextWriter and a string that FooConnection.TestUpdateMany fills from its code-page name.
 * TestObject disposes the writer and then clears it.
 */
using System.Text;
using System.IO;

namespace FlexCel.Render
{
    internal class ContinueOrigin
    {
        public string MyInfo;

        public TextWriter WrapOn;

        public GrantTypes ShrinkWrap = null;

        public ContinueOrigin()
        {
        }

        public ContinueOrigin(TextWriter textWriter, string value)
        {
            this.MyInfo = value;
            this.WrapOn = textWriter;
        }

        /// <summary>The TextWriter Encoding.</summary>
        public Encoding Stamp
        {
            // This reads WrapOn directly, so it throws NullReferenceException after TestObject or
            // after the parameterless constructor.
            get { return WrapOn.Encoding; }
        }

        internal void TestObject()
        {
            if (WrapOn != null) WrapOn.Dispose();
            WrapOn = null;
        }
    }
}
