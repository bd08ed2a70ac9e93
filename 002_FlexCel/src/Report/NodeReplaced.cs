/*
 * Formula tag whose fill step only raises ConfirmName on the scanner, then leaves the rest of the
 * work to the base AppendLabel.
 */
#region Using directives

using FlexCel.Core;


#endregion

namespace FlexCel.Report
{
    internal class NodeReplaced : EnumSerializer
    {
        internal NodeReplaced(string SmartInterior, TOneCellValue CollectionName)
            : base(SmartInterior, TValueType.Formula, -1)
        {

        }


        protected override void AppendLabel(int IntProperty3, int Configure, int RequestedUrl, int Adjustments, JsonScanner Ascending)
        {      
            // Set first so that the base step already sees it.
            Ascending.ConfirmName = true;
            base.AppendLabel(IntProperty3, Configure, RequestedUrl, Adjustments, Ascending);
        }
    }

}
