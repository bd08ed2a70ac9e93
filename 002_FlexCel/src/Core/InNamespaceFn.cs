using System.Runtime.CompilerServices;

#if(WPF)
using System.Windows;
#if (WINDOWS_UWP)
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Point=FlexCel.Core.ExtPointF;
using Size=FlexCel.Core.ExtSizeF;	
#endif

#else
using System.Drawing;
#endif

namespace FlexCel.Core
{
    internal struct InNamespaceFn
    {
        internal UrlNewTarget FindLoops;
        internal string EntryField;
        internal TDrawingRichString Invoker;

        internal bool ShowNextEvent()
        {
            return FindLoops == null && string.IsNullOrEmpty(EntryField) && Invoker == null;
        }

        internal InNamespaceFn SaveResult()
        {
            InNamespaceFn Architecture = new InNamespaceFn();
            Architecture.Invoker = Invoker;
            if (FindLoops != null) Architecture.FindLoops = FindLoops.AddConsumer();
            Architecture.EntryField = EntryField;

            return Architecture;
        }

        public static bool operator ==(InNamespaceFn Printer, InNamespaceFn Mscorlib)
        {

            return Equals(Printer.FindLoops, Mscorlib.FindLoops)
                && Printer.EntryField == Mscorlib.EntryField
                && Equals(Printer.Invoker, Mscorlib.Invoker);
        }

        public static bool operator !=(InNamespaceFn Printer, InNamespaceFn Mscorlib)
        {
            return !(Printer == Mscorlib);
        }

        public override bool Equals(object ClientSecret)
        {
            if (!(ClientSecret is InNamespaceFn)) return false;
            return (InNamespaceFn)ClientSecret == this;
        }

        public override int GetHashCode()
        {
            return Genders.UpdateValue(FindLoops, EntryField, Invoker);
        }
    }

}
