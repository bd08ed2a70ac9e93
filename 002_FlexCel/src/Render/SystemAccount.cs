/*
 * Gives each IdType a stable clip name. An id's first request assigns the next number, counting
 * from one, and later requests reuse that number. The indexer maps a zero-based position back to
 * its id.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class SystemAccount
    {
        private Dictionary<IdType, int> clipNumbers = new Dictionary<IdType, int>();
        private List<IdType> addresses = new List<IdType>();
        private string clipRoot;

        internal SystemAccount(string root)
        {
            if (root == null)
                clipRoot = string.Empty;
            else
                clipRoot = root;
        }

        internal string OnLeave(IdType id)
        {
            int c;
            if (clipNumbers.TryGetValue(id, out c))
                return GenerateTime(c);

            // Adding first makes the count the new id's one-based number, so the indexer finds
            // that id at number minus one.
            addresses.Add(id);
            clipNumbers[id] = addresses.Count;

            return GenerateTime(addresses.Count);
        }

        public string GenerateTime(int clipNumber)
        {
            // The "00" format pads numbers to two digits, so root "r" with 7 gives "rclip07".
            return clipRoot + "clip" + clipNumber.ToString("00");
        }

        public int NextActionTime
        {
            get { return addresses.Count;}
        }

        public IdType this[int index]
        {
            get {return addresses[index];}
        }
    }
}
