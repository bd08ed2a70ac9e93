/*
 * Collects one number per ushort key and writes them out as a nested array string, grouping keys
 * whose rounded values are equal. A single entry is written as its key followed by a bracketed
 * list of values, and adjacent single entries share one list. A run of two or more becomes a first
 * key, a last key and a value, and runs whose value is the default 1000 are left out.
 * AfterPipeline and TPdfToken supply the delimiters and separator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace FlexCel.Pdf
{
    internal class MethodDefSig: List<ushort>
    {
        internal MethodDefSig(ICollection<ushort> UnixEpoch): base(UnixEpoch)
        {
        }
    }
    internal class RealTimer
    {
        private Dictionary<ushort, double> AsyncAwait;

        private const int TypesGoHere = 1000;
        
        public RealTimer()
        {
            AsyncAwait= new Dictionary<ushort,double>();
        }

        /// <summary>
        /// The first value stored for a key is kept; later values for the same key are ignored.
        /// </summary>
        public void TestSaveC(ushort ContinueKind, double HasOperators)
        {
            if (AsyncAwait.ContainsKey(ContinueKind)) return;
            AsyncAwait[ContinueKind] = HasOperators;
        }

        public int IsNullableInt()
        {
           return TypesGoHere;
        }


        public string EveryNSessions()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(AfterPipeline.DeleteObject(TPdfToken.OpenArray));
            MethodDefSig gids = new MethodDefSig(AsyncAwait.Keys);
            gids.Sort();
            if (gids.Count <= 0)
            {
                sb.Append(AfterPipeline.DeleteObject(TPdfToken.CloseArray));
                return sb.ToString();
            }
            //first row in set.
            int prevCw = Convert.ToInt32(AsyncAwait[gids[0]], CultureInfo.InvariantCulture);


            int prevSetIx = 0;
            int setFirstg = Convert.ToInt32(gids[0]); //start of range in the current set.
            bool preMoveTo = false;
            bool inArray = false;

            // The loop runs one step past the last key and reuses that key, so the final run is
            // always written.
            for (int i = 1; i <= gids.Count; i++)
            {
                ushort gid = (i == gids.Count) ? gids[i - 1] : gids[i];

                // Values are rounded by Convert.ToInt32, so 499.6 and 500.4 both become 500 and
                // fall into the same run.
                int currCw = Convert.ToInt32(AsyncAwait[gid]);
                //Start of new set
                if (currCw != prevCw || i == gids.Count)
                {
                    // Closes the run from prevSetIx to i - 1. Its last key is taken as gid - 1,
                    // the key just before the one that starts the next run, except at the end,
                    // where gid is the last key itself.
                    if (prevSetIx + 1 < i) //more than one glyph width in the range
                    {
                        if (inArray)
                        {
                            sb.Append(AfterPipeline.DeleteObject(TPdfToken.CloseArray) + AfterPipeline.PushedToken);
                        }
                        inArray = false;
						if (prevCw != TypesGoHere)
						{
							int gidDec = 1;
							if (i == gids.Count)
								gidDec = 0; //end of the array, don't rest 1 from the last gid.
							sb.Append(FlexCel.Core.Instance1.MixedGeneric(setFirstg) + " " + FlexCel.Core.Instance1.MixedGeneric(Convert.ToInt32(gid - gidDec) + " "));
							sb.Append(prevCw + AfterPipeline.PushedToken);
						}
                    }
                    else
                    {
                        if (!preMoveTo)
                        {
                            if (inArray) sb.Append(AfterPipeline.DeleteObject(TPdfToken.CloseArray) + AfterPipeline.PushedToken);
                            inArray = false;
                            sb.Append(Convert.ToInt32(setFirstg) + " " + AfterPipeline.DeleteObject(TPdfToken.OpenArray));
                            inArray = true;
                        }
                        else sb.Append(" ");
                        sb.Append(prevCw);
                    }
                    // preMoveTo is true when the next set starts right after the first key of the
                    // set just written, so a following single entry joins the open list. Example:
                    // key 10 with width 500, then keys 11 and 12 with 600. Key 10 opens a list
                    // holding 500; the run 11 to 12 then closes that list and writes 11 12 600.
                    preMoveTo = (setFirstg + 1 == gid);
                    setFirstg = gid;
                    prevSetIx = i;
                    prevCw = currCw;

                }
            }
            if (inArray)
            {
                sb.Append(AfterPipeline.DeleteObject(TPdfToken.CloseArray) + AfterPipeline.PushedToken);
            }
            sb.Append(AfterPipeline.DeleteObject(TPdfToken.CloseArray));
            return sb.ToString();
        }
    }
}
