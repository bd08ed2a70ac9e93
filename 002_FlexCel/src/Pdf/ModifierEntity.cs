/*
 * Collects a numeric value for each ushort key and writes them all as one text array. ClearValues
 * keeps the first value given for a key. TestMySql50 sorts the keys, walks them in runs of equal
 * values, and writes single-key runs as lists and longer runs as key ranges, all between open and
 * close array tokens.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class ModifierEntity
    {
        readonly Dictionary<ushort, double> RedoStack;
        /// <summary>
        /// Value whose multi-key runs TestMySql50 leaves out of the output; a single key with this
        /// value is still written.
        /// </summary>
        const int InstanceField = 1000;

        public ModifierEntity()
        {
            RedoStack = new Dictionary<ushort, double>();
        }

        public void ClearValues(ushort CreatingStream, double LuisServiceIds)
        {
            // A repeated key is ignored, so the first value registered for a key wins.
            if (RedoStack.ContainsKey(CreatingStream)) return;
            RedoStack[CreatingStream] = LuisServiceIds;
        }

        public int IndexExists()
        {
            return InstanceField;
        }

        public string TestMySql50()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(SizeOf.CreateMiniNode(TPdfToken.OpenArray));
            LocalSym AdsAdmin = new LocalSym(RedoStack.Keys);
            
            AdsAdmin.Sort();

            if (AdsAdmin.Count <= 0)
            {
                sb.Append(SizeOf.CreateMiniNode(TPdfToken.CloseArray));
                return sb.ToString();
            }
            // Values are rounded to int by Convert.ToInt32, so 499.5 and 500.4 both become 500 and
            // fall into the same run.
            int StateValue = Convert.ToInt32(RedoStack[AdsAdmin[0]], System.Globalization.CultureInfo.InvariantCulture);
            int InitialIndex = 0;
            int UnChanged =  Convert.ToInt32(AdsAdmin[0]);
            // DeploymentState records whether the next run's start key directly follows the start
            // key of the run just written; UnknownToken records whether an inner list is still
            // open.
            bool DeploymentState = false;
            bool UnknownToken = false;

            // The loop runs one step past the last key and reuses that key, so the i == Count case
            // writes out the final run.
            for (int i = 1; i <= AdsAdmin.Count; i++)
            {
                ushort YphBase = i == AdsAdmin.Count ? AdsAdmin[i-1] :  AdsAdmin[i];
                int StateView = Convert.ToInt32(RedoStack[YphBase]);
                if (StateView != StateValue || i == AdsAdmin.Count)
                {
                    // A run of two or more keys with equal values is written as start key, end key
                    // and value, after any open inner list is closed.
                    if (InitialIndex + 1 < i)
                    {
                        if (UnknownToken) sb.Append(SizeOf.CreateMiniNode(TPdfToken.CloseArray) + SizeOf.RemoteUrl);
                        UnknownToken = false;
                        if (StateValue != InstanceField)
                        {
                            int diff = 1;
                            // Before the end, YphBase is already the first key of the next run, so
                            // the range ends one below it; at the end, the range ends at the last
                            // key itself.
                            if (i == AdsAdmin.Count) diff = 0;
                            sb.Append(Native32.LastSearch2(UnChanged) + " "  + Native32.LastSearch2(Convert.ToInt32(YphBase - diff) + " "));
                            sb.Append(StateValue + SizeOf.RemoteUrl);
                        }
                    }
                    else
                    {
                        // A single key that follows the previous one joins the open list;
                        // otherwise a new list is started. For example, keys 1, 2, 3 with values
                        // 500, 600, 700 give roughly 1 [500 600 700]. Keys 1 to 5 with values 500,
                        // 600, 600, 600, 700 give a list for key 1, then the range 2 4 600, then a
                        // list for key 5.
                        if (!DeploymentState)
                        {
                            if (UnknownToken) sb.Append(SizeOf.CreateMiniNode(TPdfToken.CloseArray) + SizeOf.RemoteUrl);
                            UnknownToken = false;
                            sb.Append(Convert.ToInt32(UnChanged) + " " + SizeOf.CreateMiniNode(TPdfToken.OpenArray));
                            UnknownToken = true;
                        }
                        else sb.Append(" ");
                        sb.Append(StateValue);
                    }
                    
                    DeploymentState = UnChanged + 1 == YphBase;
                    UnChanged = YphBase;
                    InitialIndex = i;
                    StateValue = StateView;
                }
            }
            
            if (UnknownToken) sb.Append(SizeOf.CreateMiniNode(TPdfToken.CloseArray) + SizeOf.RemoteUrl);
            sb.Append(SizeOf.CreateMiniNode(TPdfToken.CloseArray));
            return sb.ToString();
        }
        
    }
    
}
