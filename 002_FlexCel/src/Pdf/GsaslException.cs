/*
 * Collects a double per 16-bit key and renders all of them as one bracketed array text. Keys are
 * sorted first. A run of keys sharing one value becomes "first last value", and values in between
 * become "key [v1 v2 ...]" groups. Values are converted to int, only the first value given for a
 * key is kept, and ranges whose value equals 1000 are left out.
 */
namespace FlexCel.Pdf
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    using FlexCel.Core;
    #endregion

    #region Class GsaslException

    internal class GsaslException
    {
        private Dictionary<UInt16, Double> CachedChunks;
        /// <summary>
        /// Default value: a range carrying it is not written, and RemoveListener reports it.
        /// </summary>
        private const int SyncingUp = 1000;

        public GsaslException()
        {
            CachedChunks = new Dictionary<UInt16, Double>();
        }

        /// <summary>
        /// Later calls for a key that is already stored are ignored, so the first value wins.
        /// </summary>
        public void ArrayConstant(UInt16 PathResolver, Double Negotiate)
        {
            if (CachedChunks.ContainsKey(PathResolver)) return;
            CachedChunks[PathResolver] = Negotiate;
        }

        public int RemoveListener() { return SyncingUp; }

        public string RecordedLog()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(BarResolver.GetMethodInfo(TPdfToken.OpenArray));
            // The keys are copied and sorted so runs can be found in one ascending pass.
            AzureADClient values = new AzureADClient(CachedChunks.Keys);
            values.Sort();

            // With no keys the result is just the opening and closing bracket tokens.
            if (values.Count <= 0)
            {
                sb.Append(BarResolver.GetMethodInfo(TPdfToken.CloseArray));
                return sb.ToString();
            }

            int PrValue = Convert.ToInt32(CachedChunks[values[0]], CultureInfo.InvariantCulture);
            int lastIndex = 0;
            int PrId = Convert.ToInt32(values[0]);
            bool inRange = false;
            bool arrayOpen = false;

            // The loop runs to Count inclusive so the final pending run is flushed. On that last
            // pass vl repeats the last key and val equals that key's value.
            for (int i = 1; i <= values.Count; i++)
            {
                UInt16 vl = (i == values.Count) ? values[i - 1] : values[i];
                int val = Convert.ToInt32(CachedChunks[vl]);

                // A value change ends the run that began at lastIndex. Example: keys 32, 33, 34
                // with values 500, 500, 600 write the range 32 33 500 at i = 2, then "34 [600" at
                // the end, and the bracket is closed after the loop.
                if (val != PrValue || i == values.Count)
                {
                    //Indexes start at 1. Sum for range.
                    if (lastIndex + 1 < i)
                    {
                        //do not write null values!!!
                        if (arrayOpen) sb.Append(BarResolver.GetMethodInfo(TPdfToken.CloseArray) + BarResolver.MachineKeyImpl);
                        arrayOpen = false;
                        if (PrValue != SyncingUp)
                        {
                            int dif = (i == values.Count) ? 0 : 1; //if its the last im, for is in range, then we add to the last one.
                            sb.Append(PrId.BindSelect() + " " + (Convert.ToInt32(vl - dif) + " ").BindSelect());
                            sb.Append(PrValue + BarResolver.MachineKeyImpl);
                        }

                    }
                    else
                    {
                        // A single value joins the open bracket only when its key directly follows
                        // the previous one. Otherwise the open bracket is closed and a new "key ["
                        // group starts.
                        if (!inRange)
                        {
                            if (arrayOpen) sb.Append(BarResolver.GetMethodInfo(TPdfToken.CloseArray) + BarResolver.MachineKeyImpl);
                            arrayOpen = false;

                            sb.Append(PrId + " " + BarResolver.GetMethodInfo(TPdfToken.OpenArray));
                            arrayOpen = true;
                        }
                        else
                        {
                            sb.Append(" ");
                        }
                        sb.Append(PrValue);
                    }

                    // Records whether the next key is adjacent to this one, which decides if the
                    // next single value joins the current bracket.
                    inRange = (PrId + 1 == vl);
                    PrId = vl;
                    lastIndex = i;
                    PrValue = val;
                }
            }
            if (arrayOpen) sb.Append(BarResolver.GetMethodInfo(TPdfToken.CloseArray) + BarResolver.MachineKeyImpl);
            sb.Append(BarResolver.GetMethodInfo(TPdfToken.CloseArray));

            return sb.ToString();
        }
    }
    #endregion
}
