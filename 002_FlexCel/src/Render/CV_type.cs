/*
 * Returns one rectangle, fixed at construction, from GetScriptSite whatever arguments are passed;
 * the other two members return null or leave their ref rectangles unchanged.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class CV_type : ErrorModel
    {
	private readonly TUIRectangle StartIndex;	 
	 
	/// <summary>
	/// Scales width and height only: 10×4 at factor 2 becomes 20×8 at the same X and Y.
	/// </summary>
	public CV_type(TUIRectangle TrackingLink, double ZipCodePrompt)
	{
            if (ZipCodePrompt == 1) StartIndex = TrackingLink;
            else StartIndex = new TUIRectangle(TrackingLink.X, TrackingLink.Y, TrackingLink.Width * ZipCodePrompt, TrackingLink.Height * ZipCodePrompt);
        }



        public TUIRectangle GetScriptSite(TXlsCellRange SecretKey, TUIRectangle AutoPostBack, TClientAnchor LockType)
	{
            return StartIndex;
	}

        public TPointF? ParseOrderBy(TXlsCellRange SkipPhrases, TUIRectangle MethodDefSig, int AllowsAmount, int SecondItem)
        {
            return null;
        }

        public void TestMapGuid(int IsLocalHoliday, int NumberOfYields, SharedSteps NotFor, Analytics FullNames, ref TUIRectangle InvokeMethod, ref TUIRectangle XOffset)
        {
        }
    }
}
