/*
 * Collects one number per ushort key and writes them as a compact array string. Runs of keys that
 * share a value become a start, end and value. Other keys are grouped in a bracketed list after
 * their first key. Runs whose value is QsRsrcs are left out.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using FlexCel.Core;


namespace FlexCel.Pdf
{
    internal class NetworkUser
    {
        private readonly Dictionary<ushort, double> Inherit;
        private const int QsRsrcs = 1000;

        public NetworkUser()
        {
            Inherit = new Dictionary<ushort, double>();
        }

        public void SwitchChunk(ushort Projects, double MoveTimeSpan)
        {
            // The first value stored for a key is kept, and later ones for that key are ignored.
            if (Inherit.ContainsKey(Projects)) return;
            Inherit[Projects] = MoveTimeSpan;
        }

        public int FillFromStatic()
        {
            return QsRsrcs;
        }

        public string RepeatMagic()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(CommandBinder.GetAccessToken(TPdfToken.OpenArray));

            TwoController keys = new TwoController(Inherit.Keys);
            keys.Sort();

            // With no keys, the result is only the open and close array tokens.
            if (keys.Count <= 0)
            {
                sb.Append(CommandBinder.GetAccessToken(TPdfToken.CloseArray));
                return sb.ToString();
            }

            int n = Convert.ToInt32(Inherit[keys[0]], CultureInfo.InvariantCulture);
            int lastIx = 0;
            int lastdAg = Convert.ToInt32(keys[0]);
            bool NeedsComa = false;
            bool ArrayOpen = false;

            // The loop runs one step past the last key to flush the final group, and in that step
            // u repeats the last key. Each group covers keys lastIx..i-1 with value n and starts
            // at key lastdAg.
            for (int i = 1; i <= keys.Count; i++)
            {
                ushort u = i == keys.Count ? keys[i - 1] : keys[i];
                int val = Convert.ToInt32(Inherit[u]);
                if (val != n || i == keys.Count)
                {
                    // Two or more keys share n. For keys 32, 33, 34 at 600 followed by 35 at 500,
                    // this writes start 32, end 34 and value 600. The end is the next key minus
                    // one, or the last key itself in the final step.
                    if (lastIx + 1 < i)
                    {
                        if (ArrayOpen) sb.Append(CommandBinder.GetAccessToken(TPdfToken.CloseArray) + CommandBinder.LocalIndex);
                        ArrayOpen = false;

                        if (n != QsRsrcs)
                        {
                            int xx = 1;
                            if (i == keys.Count) xx = 0;
                            sb.Append(ReturnSym.SendPlotPoints(lastdAg) + " " + ReturnSym.SendPlotPoints(Convert.ToInt32(u - xx).ToString(CultureInfo.InvariantCulture) + " "));
                            sb.Append(n + CommandBinder.LocalIndex);
                        }

                    }
                    else
                    {
                        // A single key opens a new bracket unless it directly follows the previous
                        // single key, in which case its value joins the open bracket; {32:500,
                        // 33:600} writes 32 followed by a bracket holding 500 600.
                        if (!NeedsComa)
                        {
                            if (ArrayOpen) sb.Append(CommandBinder.GetAccessToken(TPdfToken.CloseArray) + CommandBinder.LocalIndex);
                            ArrayOpen = false;
                            sb.Append(Convert.ToInt32(lastdAg).ToString(CultureInfo.InvariantCulture) + " " + CommandBinder.GetAccessToken(TPdfToken.OpenArray));
                            ArrayOpen = true;
                        }
                        else
                        {
                            sb.Append(" ");
                        }

                        sb.Append(n);

                    }

                    NeedsComa = lastdAg + 1 == u;

                    lastdAg = u;
                    lastIx = i;
                    n = val;
                }
            }

            if (ArrayOpen) sb.Append(CommandBinder.GetAccessToken(TPdfToken.CloseArray) + CommandBinder.LocalIndex);
            sb.Append(CommandBinder.GetAccessToken(TPdfToken.CloseArray));


            return sb.ToString();


        }
    }
}
