/*
 * Collects doubles in a list that can be appended to, merged from another instance, read by index,
 * counted, sorted ascending in place, and copied out as an array.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

#nullable disable
namespace FlexCel.Core
{
    internal class TableConstants
    {
        private readonly List<double> Values;
        
        public TableConstants()
        {
            Values = new List<double>();
        }

        public double[] ApplyChanges()
        {
            return Values.ToArray();
        }

        public void PixelAlign(double value)
        {
            Values.Add(value);
        }

        public void AnalyzeLambda(TableConstants other)
        {
            Values.AddRange(other.Values);
        }

        public double this[int index]
        {
            get { return Values[index]; }
        }

        public int DisplayTime
        {
            get {return Values.Count;}
        }

        /// <summary>
        /// Sorts in place, so an index read earlier may no longer refer to the same value.
        /// </summary>
        public void EchoValue()
        {
            Values.Sort();
        }
    }
}
