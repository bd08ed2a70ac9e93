/*
 * Decides, from the class that OptionWidth assigns to a value, whether the matching loops in the
 * rule classes should step over that value; with no OptionWidth nothing is skipped.
 */
namespace FlexCel.Pdf
{
    using FlexCel.Core;

    internal class NullHttp
    {
        public Renderer OptionWidth;

        public bool ParseDateIso(ushort MergePolicy, ushort BearerToken)
        {
            if (OptionWidth == null) return false;
            // Only three classes can be skipped, each tied to one bit of BearerToken: Confused to
            // 2, Checkpoints to 4, EndAttributes to 8. For example, flags 6 skip the first two
            // classes but not the third.
            switch ((ReportPrinter)OptionWidth.RemoveSuffix(MergePolicy))
            {
                case ReportPrinter.RareFields:
                    return false;
                case ReportPrinter.Confused:
                    return (BearerToken & 2) != 0;
                case ReportPrinter.Checkpoints:
                    return (BearerToken & 4) != 0;
                case ReportPrinter.EndAttributes:
                    return (BearerToken & 8) != 0;
                case ReportPrinter.DecrementRole:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True only when OptionWidth maps the value to class 3.
        /// </summary>
        internal bool SplitScopes(ushort NewListName)
        {
            if (OptionWidth == null) return false;
            return OptionWidth.RemoveSuffix(NewListName) == 3;
        }

    }

}
