/*
 * Holds a list of JobFile items that are written into a PDF array. GetGcStats writes each item,
 * joins the numbers they return, adds any extra text from the DoubleConstant, and wraps the result
 * in array tokens; when nothing is produced it returns an empty string. WaitForCall tells in
 * advance whether there will be output. ReadTypeInfo then lets every item write its remaining
 * part, in insertion order.
 */
using System.Text;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class AdhocOutliner
    {
        private List<JobFile> Items;
        
        //------      Internal      ------
        
        internal AdhocOutliner()
        {
            Items = new List<JobFile>();
        }
        private int Length
        {
            get
            {
                return Items.Count;
            }
        }
        internal bool WaitForCall(DoubleConstant other, int first, int second)
        {
            // Any item means output; with no items, other decides for the given first and second
            // values.
            if (Length > 0) return true;
            else return other.ExplicitUnsafe(first, second);
        }
        internal string GetGcStats(SampleEnum dataStream, PpidGeneration xRef, DoubleConstant other, int first, int second)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0, a = Length; i < a; i++)
            {
                // Writing the item returns the number that is placed in the array.
                int xObj = Items[i].TryCatch(dataStream, xRef);
                if (i > 0) sb.Append(" ");
                sb.Append(IndexOptions.TestGeoNear(xObj));
            }
            // Text from other is appended after the items, separated by a space only if it is
            // non-empty.
            string extra = other.GetRawValue(dataStream, xRef, first, second);
            if (extra.Length > 0)
            {
                sb.Append(" ");
                sb.Append(extra);
            }

            // No items and no extra text give an empty string rather than an empty array.
            if (sb.Length == 0) return string.Empty;
            return PersonModel.SessionEnded(TPdfToken.OpenArray) + sb.ToString() + PersonModel.SessionEnded(TPdfToken.CloseArray);
        }
        internal void ReadTypeInfo(SampleEnum dataStream, PpidGeneration xRef)
        {
            for (int i = 0, a = Length; i < a; i++)
            {
                Items[i].BeginResize(dataStream, xRef);
            }
        }
        
        //------   End Of Internal   ------
        
        internal void GetOutput(JobFile item)
        {
            Items.Add(item);
        }
    }
}
