/*
 * Gives each distinct string a sequential index in first-seen order, keeping a dictionary for
 * lookup by string and a list for lookup by position, so a string's index equals its position in
 * the list from ReadInt32.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter.Biff8;
using FlexCel.XlsAdapter.Biff2;
using FlexCel.XlsAdapter.Biff5;
using FlexCel.XlsAdapter.Biff3;
using System.Collections.Generic;
using System.Security;
using System;


namespace FlexCel.XlsAdapter
{
    internal class ConnegMessage
    {
        private readonly Dictionary<string, int> Validators;
        private readonly List<string> PutRequest;

        internal ConnegMessage()
        {
            Validators = new Dictionary<string, int>();
            PutRequest = new List<string>();
        }

        internal void GatherMethods(string TheBool1)
        {
            // Duplicates are ignored, so a string keeps the index it got first.
            if (Validators.ContainsKey(TheBool1))
                return;

            // Count before the add yields 0, 1, 2, … in insertion order.
            Validators.Add(TheBool1, Validators.Count);
            PutRequest.Add(TheBool1);
        }

        internal List<string> ReadInt32()
        {
            // Returns the live list; adding to or removing from it outside GatherMethods breaks
            // the index match with Validators.
            return PutRequest;
        }

        public int LocalTime => PutRequest.Count;

        internal int LoadPublicKey(string MyChild)
        {
            // Throws KeyNotFoundException for a string never passed to GatherMethods.
            return Validators[MyChild];
        }

    }

}
