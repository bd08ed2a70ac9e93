/*
 * Holds an embed level and a text writer, both set once by the constructor.
 */
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{
    internal class AddFunction
    {
        internal EmbedLevel GenericsOnly;
        internal TextWriter Spreadsheets;

        internal AddFunction(EmbedLevel BearerToken, TextWriter Duration)
        {
            GenericsOnly = BearerToken;
            Spreadsheets = Duration;
        }
    }
}
