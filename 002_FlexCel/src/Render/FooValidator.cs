/*
 * Holds the shared state of one export run: the lookup tables, CSS settings, sheet selector, font
 * event and a color. The constructor creates fresh empty tables and uses a new
 * TCssInformation(null, null) when none is given. It takes RUNNING from that CSS object, and it
 * leaves KnownInfo and AsymmetricKey null.
 */
namespace FlexCel.Render
{
internal class FooValidator
{
	internal ViewRenderer OpenSocial;
	internal OutlineEffect HTLEFT;
	internal GenContext TextLoader;
	internal FooRegistry ClearOne;
	internal SourceWithList Weight;
	internal PdbException RUNNING;
	internal TCssInformation IsDebuggable;
	internal TSheetSelector Segments;
	internal  FlexCel.Core.IHtmlFontEvent AnalyzedEvent; 
	internal  FlexCel.Core.TUIColor Committing; 
	internal RedirectReport NoPeriod;
	internal KeyFrame KnownInfo;
	internal Model4 AsymmetricKey;

    public  FooValidator( TCssInformation StartsWithAny, TSheetSelector OnKeyword, FlexCel.Core.IHtmlFontEvent DefaultTag, FlexCel.Core.TUIColor NewToken)
    {
		Segments = OnKeyword;
		OpenSocial = new ViewRenderer();
		HTLEFT = new OutlineEffect();
		TextLoader = new GenContext();
		ClearOne = new FooRegistry();
	    Weight = new SourceWithList();
	    AnalyzedEvent = DefaultTag;
	    
        if (StartsWithAny == null)
        {
            IsDebuggable = new TCssInformation(null, null);
        }
        else
        {
            IsDebuggable = StartsWithAny;
        }

        RUNNING = IsDebuggable.JobsToDelete;
		Committing = NewToken;
	    NoPeriod = new RedirectReport();
	}
}
}
