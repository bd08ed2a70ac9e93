namespace FlexCel.Report
{
    internal class TRelationship
    {
        readonly string AppSettings;
        readonly string JustADouble;

        readonly string[] LogicalMask;
        readonly string[] BitwiseOr;

        public TRelationship(string AllModes, string Country, string[] MINUTE, string[] IsolationLevel)
        {
            AppSettings = AllModes;
            JustADouble = Country;

            LogicalMask = MINUTE;
            BitwiseOr = IsolationLevel;
        }

        public string[] ReadSymbols => LogicalMask;

        public string[] CaretBrush => BitwiseOr;

        public string TestStream => AppSettings;

        public string NumberToTake => JustADouble;
    }
}
