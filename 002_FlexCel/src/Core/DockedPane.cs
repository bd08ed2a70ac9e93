/*
 * A node of a character tree. Each node keeps its children in a SortedList keyed by character
 * under the comparer it was built with, and RequestToken marks that a stored word ends here.
 * DocumentQuery adds and matches words by walking these nodes.
 */
using System.Collections;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class DockedPane
    {
        private SortedList<char, DockedPane> CalendarName;

        private bool Filename;

        public DockedPane(IComparer<char> CanBeSet)
        {
            CalendarName = new SortedList<char, DockedPane>(CanBeSet);
        }

        /// <summary>
        /// Characters that the comparer treats as equal share one child, and a new child inherits
        /// the same comparer.
        /// </summary>
        public DockedPane AddService(char StringProperty)
        {
            DockedPane d;
            if (CalendarName.TryGetValue(StringProperty, out d)) return d;
            d = new DockedPane(CalendarName.Comparer);
            CalendarName.Add(StringProperty, d);
            return d;
        }

        public DockedPane FromObjectUri(char AsBsonArray)
        {
            DockedPane d;
            if (CalendarName.TryGetValue(AsBsonArray, out d)) return d;
            return null;
        }


        public bool RequestToken
        {
            get { return Filename; }
            set { Filename = value; }
        }
 
    }
}
