/*
 * Collects a width for each character and renders them as one bracketed list of tokens in which
 * characters sharing a width are grouped. GetOutput fills the width table, and RenderInner then
 * sorts the characters and walks them once. A run of two or more sorted characters with the same
 * rounded width is written as first code, last code and width, unless that width equals Hidden. A
 * run of one opens a bracketed sub-list of widths, and it keeps that sub-list open while the next
 * run starts at the following character code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class HostSettings
    {
        /// <summary>
        /// Keyed by character; only the first width recorded for each character is kept.
        /// </summary>
        private Dictionary<char,double> Widths;
        private const int Hidden = 1000;


        public HostSettings()
        {
            Widths = new Dictionary<char,double>();
        }
        
        
        public void GetOutput(char aChar, double aWidth)
        {
            
            if (Widths.ContainsKey(aChar)) return;

            
            Widths[aChar] = aWidth;
        }



        public int EqualKey()
        {
            return Hidden;
        }

        public string RenderInner()
        {
            
            StringBuilder Output = new StringBuilder();
                
            Output.Append(FnMode.IsModule(TPdfToken.OpenArray));

            BaseThis Sizes = new BaseThis(Widths.Keys);
            Sizes.Sort();
            
            if (Sizes.Count <= 0)
            {
                Output.Append(FnMode.IsModule(TPdfToken.CloseArray));
                return Output.ToString();
            }

            
            // Convert.ToInt32 rounds to nearest, so widths 499.6 and 500.4 both become 500 and
            // fall into one run.
            int Prev = Convert.ToInt32(Widths[Sizes[0]], CultureInfo.InvariantCulture);
            
            int j = 0;
            int i = Convert.ToInt32(Sizes[0]);
            bool WasPrevChar = false;
            bool FirstRange = false;

            // k runs one past the last index, so the last character is read again and the final
            // run is always flushed.
            for (int k = 1; k <= Sizes.Count; k++)
                
            {
                
                char s = (k == Sizes.Count) 
                    ? Sizes[(k - 1)] 
                    : Sizes[k]; 
                
                int Size = Convert.ToInt32(Widths[s]);


                if (Size != Prev || k == Sizes.Count)
                {
                                    
                    if (j + 1 < k) // We have a range like 1-10, no single chars.
                    {
                        if (FirstRange) Output.Append(FnMode.IsModule(TPdfToken.CloseArray) + FnMode.CellSize);
                        FirstRange = false;
                        
                        // Runs whose width equals Hidden are dropped from the output entirely.
                        if (Prev != Hidden)
                        {
                            
                            int Inc = 1;
                            // Inside the loop s is the first char of the next run, so its code
                            // minus 1 is this run's last code. On the final pass s is already the
                            // last char, so nothing is subtracted.
                            if (k == Sizes.Count) Inc = 0;
                            
                            Output.Append(SomethingC.TestQueryNotIn(i) + " " + SomethingC.TestQueryNotIn(Convert.ToInt32(s - Inc) + " "));
                            Output.Append(String.Concat(Prev, FnMode.CellSize));
                        }
                    }
                    else // single char.
                    {            
                        if (WasPrevChar == false)
                        {
                            
                            if (FirstRange) Output.Append(FnMode.IsModule(TPdfToken.CloseArray) + FnMode.CellSize);
                            FirstRange = false;
                            // Example: A=500, B=500, C=600 gives 65 and 66 with width 500, then 67
                            // followed by an opened sub-list holding 600.
                            Output.Append(Convert.ToInt32(i) + " " + FnMode.IsModule(TPdfToken.OpenArray));
                            FirstRange = true;
                        }
                        else
                        {
                            Output.Append(" ");
                        }

                        Output.Append(Prev);
                    }

                    
                    // True when the run just closed began exactly one code before the next run, so
                    // a following single width continues the open sub-list.
                    WasPrevChar = (i+1 == s);

                    i = s;
                    j = k;
                    Prev = Size;
                }
            }

            
            // Closes any sub-list still open before closing the outer list.
            if (FirstRange) Output.Append(FnMode.IsModule(TPdfToken.CloseArray) + FnMode.CellSize);
            Output.Append(FnMode.IsModule(TPdfToken.CloseArray));
                
            return Output.ToString();
        }

    }
}
