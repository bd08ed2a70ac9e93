/*
 * Reflection groups a formatting type, a theme color, a double and an integer flag value given to
 * its constructor. Base64Helpers is a List<int> that can be created with an initial capacity.
 */
using System.Collections.Generic;
using FlexCel.Report;
namespace FlexCel.Core
{
    internal struct Reflection
    {
        public TFormattingType Polygon;
        public TThemeColor ReadAsString;
        public double SasKeySetting;
        public int ClrNamespace;

        public Reflection(TFormattingType formatting, TThemeColor color, double size, int flags)
        {
            Polygon = formatting;
            ReadAsString = color;
            SasKeySetting = size;
            ClrNamespace = flags;
        }
    }
    internal class Base64Helpers : List<int>
    {
        internal Base64Helpers() { }
        internal Base64Helpers(int capacity) : base(capacity) { }
    }

}
