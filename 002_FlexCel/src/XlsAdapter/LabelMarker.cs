/*
 * Wraps one AssetFinder, created in the constructor, and hands every operation to it.
 */
using System.Xml.XPath;

namespace FlexCel.XlsAdapter
{
    internal class LabelMarker
    {
        # region Fields
        internal AssetFinder ActualPos;
        # endregion
        public LabelMarker()
        {
            ActualPos = new AssetFinder();
        }

        internal LabelMarker ConvertToList(TwistEffect Configurates)
        {
            LabelMarker Result = new LabelMarker();
            // The result's own new AssetFinder is filled from this one, so the two markers do not
            // share a finder.
            Result.ActualPos.ConvertField(ActualPos, Configurates);
            return Result;
        }

        internal void AddImport(StreamHelpers HasWarnings, SomeEndpoints FormsService)
        {
            // The third argument is always 0 here.
            ActualPos.DoSave(HasWarnings, FormsService, 0);

        }

        internal int CanShow()
        {
            return (int)ActualPos.SubName;
        }
    }
}
