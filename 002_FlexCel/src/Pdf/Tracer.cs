/*
 * Holds a list of MD5Wrapper items written as part of a PDF. UnloadSymbols writes each item and
 * joins the non-negative numbers they return, separated by spaces. It brackets the result as an
 * array unless noBrackets is set, and gives an empty string when nothing is returned. Delete and
 * CheckedRead pass every item to later write steps, in insertion order. SetFinalize and
 * RenderControl look for an item that is a MainWindow.
 */
using System.Text;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class Tracer
    {
        private List<MD5Wrapper> Items;
        
        //------      Internal      ------
        
        internal Tracer()
        {
            Items = new List<MD5Wrapper>();
        }
        
        internal int NamespaceID
        {
            get
            {
                return Items.Count;
            }
        }
        internal string UnloadSymbols(SampleEnum dataStream, PpidGeneration xRef, bool noBrackets)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0, a = NamespaceID; i < a; i++)
            {
                int pageObj = Items[i].LastSearch1(dataStream, xRef, noBrackets);
                // A negative result means the item added nothing to the list.
                if (pageObj >= 0)
                {
                    if (sb.Length > 0) sb.Append(" ");
                    sb.Append(IndexOptions.TestGeoNear(pageObj));
                }
            }

            // With no numbers the result is empty even when brackets were asked for.
            if (sb.Length == 0) return string.Empty;
            else if (noBrackets) return sb.ToString();
            else return PersonModel.SessionEnded(TPdfToken.OpenArray) + sb.ToString() + PersonModel.SessionEnded(TPdfToken.CloseArray);
        }
        internal void Delete(SampleEnum dataStream, PpidGeneration xRef, UpdateResult result)
        {
            for (int i = 0, a = NamespaceID; i < a; i++)
            {
                Items[i].ArrayInt(dataStream, xRef, result);
            }
        }

        internal void CheckedRead(SampleEnum dataStream)
        {
            for (int i = 0, a = NamespaceID; i < a; i++)
            {
                Items[i].NewCombGuid(dataStream);
            }
        }

        internal void Different(MD5Wrapper item)
        {
            Items.Add(item);
        }
        internal bool SetFinalize()
        {
            foreach (MD5Wrapper ctl in Items)
            {
                // True as soon as one item is a MainWindow.
                if (ctl is MainWindow)
                {
                    return true;
                }
            }
            return false;
        }
        internal int RenderControl(SampleEnum dataStream, PpidGeneration xRef)
        {
            foreach (MD5Wrapper ctl in Items)
            {
                MainWindow ps = ctl as MainWindow;
                // Only the first MainWindow is written; -1 is returned when the list has none.
                if (ps != null) return ps.MustBeRethrown(dataStream, xRef);
            }
            return -1;
        }
        //------   End Of Internal   ------
        
    }
}
