/*
 * Holds the settings for one export and pairs an output TextWriter with a string. AddPInvokeInfo
 * wraps the given writer together with Unescape in a new JsonSchema, and NewDate later disposes
 * that writer.
 */
using System.Text;

using FlexCel.Core;

using System.IO;

namespace FlexCel.Render
{
    internal class NodeWrapper
    {
        internal ExcelFile EndColumn;
        internal int Prepares2;
        internal TXlsCellRange[] StateExecuting;
        internal TextUtilities WriteEvents;
        internal string Unescape;
        internal bool MockConsole;

        internal NodeWrapper(ExcelFile Strict, string MisfireTime, int SpanColor, TXlsCellRange[] PrivateRead, TextUtilities Artist, bool SpecialVersion)
        {
            EndColumn = Strict;
            Unescape = MisfireTime;
            Prepares2 = SpanColor;
            StateExecuting = PrivateRead;
            WriteEvents = Artist;
            MockConsole = SpecialVersion;
        }

        internal JsonSchema AddPInvokeInfo(TextWriter TextViewState)
        {
            JsonSchema wr = new JsonSchema(TextViewState, Unescape) { };
            return wr;
        }
   }

    internal class JsonSchema
    {
        public string DefaultWeight;
        public TextWriter Helper;

        public JsonSchema()
        { }

        public JsonSchema(TextWriter PreviousLine, string SomeSource)
        {
            DefaultWeight = SomeSource;
            Helper = PreviousLine;
        }



        public System.Text.Encoding CurrentRuleSet
        {
            get
            {
                // Reads the writer's encoding, so Helper must be set; the parameterless
                // constructor leaves it null.
                return Helper.Encoding;
            }
        }

        internal void NewDate()
        {
            // Helper is cleared after disposal, so a second call does nothing.
            if (Helper != null) { Helper.Dispose(); }
            Helper = null;

        }
    }
}
