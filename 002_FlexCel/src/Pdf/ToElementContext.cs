/*
 * Collects a value for each ushort key and turns them into a bracketed string. Runs of consecutive
 * keys that share a value are written as "first last value". Other keys are written in bracket
 * groups as "first [v1 v2 ...]". OAuthPrincipal only copies the keys into a List so they can be
 * sorted first.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class OAuthPrincipal : List<ushort>
    {
        internal OAuthPrincipal(ICollection<ushort> Recipients)
            : base(Recipients)
        {
        }
    }

    internal class MapEntry
    {
        private readonly Dictionary<ushort, double> NoActiveDialog;
        private const int Images = 1000;
        public MapEntry()
        {
            NoActiveDialog = new Dictionary<ushort, double>();
        }

        /// <summary>
        /// The first value recorded for a key wins, and later calls for the same key are ignored.
        /// </summary>
        public void EndOfWord3(ushort IsNoMangle, double MapFunction)
        {
            if (NoActiveDialog.ContainsKey(IsNoMangle)) return;
            NoActiveDialog[IsNoMangle] = MapFunction;
        }

        public int SkipTakeSource()
        {
            return Images;
        }

        /// <summary>
        /// Creates an string defining allocated widths and default widths.
        /// </summary>
        public string CreateModule()
        {
            StringBuilder WKey = new StringBuilder();
            WKey.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

            // The keys are copied into a list because the algorithm walks them in ascending order.
            OAuthPrincipal Ext = new OAuthPrincipal(NoActiveDialog.Keys);

            Ext.Sort();

            if (Ext.Count <= 0)
            {
				WKey.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
                return WKey.ToString();
            }

            // OZFont is the current run's value, ProjectGuid its first key, and UseImageStencel
            // the loop index where it began. Convert.ToInt32 rounds the stored double to the
            // nearest integer.
            int OZFont = Convert.ToInt32(NoActiveDialog[Ext[0]], CultureInfo.InvariantCulture);

            int UseImageStencel = 0;
            int ProjectGuid = Convert.ToInt32(Ext[0]);

            bool DateFieldPartOrUPDATE = false;
            bool SqlMemFile = false;


            // The loop runs one step past the end so the last run is flushed. For keys 32-36 with
            // 250, 250, 250, 500 and 600, it yields "32 34 250", then "35 [500", then " 600", and
            // the trailing "]" closes the group.
            for (int i = 1; i <= Ext.Count; i++)
            {
                //what we do with the last one is different.
                ushort TMLan = i == Ext.Count ? Ext[i - 1] : Ext[i];

                int NewFont = Convert.ToInt32(NoActiveDialog[TMLan]);

                // A run of equal values keeps growing while keys remain, and ProjectGuid stays at
                // the run's first key.
                if (NewFont == OZFont && i < Ext.Count)
                    continue;

                // The run covers more than one key, so it is written in range form. Its last key
                // is taken as one less than the next key, which assumes the run's keys are
                // consecutive.
                if (i - 1 - UseImageStencel >= 1)
                {
                    if (SqlMemFile)
                        WKey.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);

                    SqlMemFile = false;

                    // Runs whose value equals 1000, the number SkipTakeSource returns, are left
                    // out of the range form.
                    if (OZFont != 1000)
                    {
                        int DecimalRange = 1;
                        // On the final flush TMLan is the last key itself, so nothing is
                        // subtracted.
                        if (i == Ext.Count) DecimalRange = 0;

                        WKey.Append(JsonException.IdentityTest1(ProjectGuid) + " " +
                        JsonException.IdentityTest1(Convert.ToInt32(TMLan - DecimalRange)) + " ");
                        WKey.Append(OZFont.ToString() + TPdfTokens.NewLine);
                    }
                }
                else
                {
                    // A single key starts a new bracket group unless it directly follows the
                    // previous single key, in which case its value is appended to the open group.
                    if (!DateFieldPartOrUPDATE)
                    {
                        if (SqlMemFile)
                            WKey.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);

                        SqlMemFile = false;
                        WKey.Append(Convert.ToInt32(ProjectGuid).ToString() + " " + TPdfTokens.GetString(TPdfToken.OpenArray));
                        SqlMemFile = true;
                    }
                    else
                        WKey.Append(' ');


                    WKey.Append(OZFont);
                }
                // Records whether the next key directly follows this run's first key, so a
                // following single key can join the open bracket group.
                DateFieldPartOrUPDATE = (ProjectGuid + 1) == TMLan;


                ProjectGuid = TMLan;
                UseImageStencel = i;
                OZFont = NewFont;
            }
            // Closes a bracket group still open after the last key, before the outer array is
            // closed.
            if (SqlMemFile)
                WKey.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);

            WKey.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
            return WKey.ToString();
        }

    }

}
