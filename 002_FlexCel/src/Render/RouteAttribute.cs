/*
 * Groups state shared by one rendering pass. The constructor creates empty instances of five
 * helper types and keeps the given selector, font event and colour. It also ensures CSS
 * information exists before reading ReservationId from it.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class RouteAttribute
	{
        internal LoggingLevel Observations;
        internal ASomethingDoer EventMap;
        internal WhereClass KeepCommit;
        internal SpecialPolicy FindNext;
        internal BsonClassMap Tests;
        internal HttpEntity InitIntegrity;
        internal TCssInformation HourOfDay0;
        internal TSheetSelector NotPublic;
        internal IHtmlFontEvent Value2;
        internal TUIColor Transaction;
        internal Unbound DecimalInteger;
        internal CSharpParser StreamDelete;
        public RouteAttribute(TCssInformation WriteCount, TSheetSelector NameSuffix, IHtmlFontEvent HasOverloads, TUIColor DirectDelegate)
		{
            NotPublic = NameSuffix;
            Observations = new LoggingLevel();
            EventMap = new ASomethingDoer();
            KeepCommit = new WhereClass();
            FindNext = new SpecialPolicy();
            Tests = new BsonClassMap();
            Value2 = HasOverloads;
            // A null argument is replaced with a new empty TCssInformation, so the ReservationId
            // read below never dereferences null.
            if (WriteCount == null)
            {
                HourOfDay0 = new TCssInformation(null, null);
            }
            else
            {
                HourOfDay0 = WriteCount;
            }

            InitIntegrity = HourOfDay0.ReservationId;
            Transaction = DirectDelegate;
		}
	}
}
