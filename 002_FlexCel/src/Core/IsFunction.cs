#if (WPF)
using System.Windows;
using System.Windows.Controls.Primitives;
#else
#endif

namespace FlexCel.Core
{
    internal struct IsFunction
    {

        public bool Minifier;

        public bool Consecutive;

        public bool PrivateString;

        internal static IsFunction Shorthand()
        {
            return new IsFunction() { Minifier = true, Consecutive = true, PrivateString = false };
        }
    }
}
