/*
 * Holds a name, three integers and three object references, all set by the constructor.
 * DelegateEqual is not a constructor argument and always starts false, so any later value must be
 * set directly on the field.
 */
namespace FlexCel.XlsAdapter
{
    internal class RadialBlurData
    {
        internal string TypeKW;
        internal int LastLineEnd;
        internal int StartTimeUtc;
        internal int ResourceRole;
        internal bool DelegateEqual;
        internal OpenType Setters;
        internal OutputVisitor Vruler;
        internal ObjectIdTypes CommandRemove;

        internal RadialBlurData(string IsPInvokeImpl, int IsVariadic, int LabelWidth, int DesiredHeight, OpenType QuotedValue, OutputVisitor SemicolonToken, ObjectIdTypes TotalBytes)
        {
            TypeKW = IsPInvokeImpl;
            LastLineEnd = IsVariadic;
            StartTimeUtc = LabelWidth;
            ResourceRole = DesiredHeight;
            DelegateEqual = false;
            Setters = QuotedValue;
            Vruler = SemicolonToken;
            CommandRemove = TotalBytes;
        }
    }
}
