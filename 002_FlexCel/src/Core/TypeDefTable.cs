/*
 * Records object properties in insertion order and indexes those whose RelativeUri is "\0s"
 * followed by an integer. It also counts how many entries are still live. SendBadRequest marks an
 * indexed object with MaxRevision and lowers the count, and ZoomToSpan reports whether any remain.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class TypeDefTable
    {
        private readonly List<TObjectProperties> IsArgb = new List<TObjectProperties>();

        private readonly Dictionary<int, TObjectProperties> CancelMessage = new Dictionary<int, TObjectProperties>();

        private int MemberRef;

        public int LuisServiceIds { get { return IsArgb.Count; } }

        internal void IsKeyDown1(TObjectProperties Projects)
        {
            MemberRef = checked(MemberRef + 1);
            IsArgb.Add(Projects);

            int z;
            // For "\0s12" the key is 12; a later object with the same number replaces the earlier
            // one in the index, but both stay in the list.
            if (Projects.RelativeUri != null && Projects.RelativeUri.StartsWith("\0s") && int.TryParse(Projects.RelativeUri.Substring(2), out z)) this.CancelMessage[z] = Projects;
        }

        internal bool ZoomToSpan()
        {
            return this.MemberRef > 0;
        }

        internal  TObjectProperties GetDocument (int SortFly)
        {
            return this.IsArgb[SortFly];
        }

        internal bool PreWhen(int FauxPrefixPath)
        {
            return IsArgb[FauxPrefixPath].MaxRevision;
        }

        /// <summary>
        /// The id must be in the index or the lookup throws; calling this twice for one id lowers
        /// the count twice.
        /// </summary>
        internal void SendBadRequest(int ObjectIdValue)
        {
            this.MemberRef = checked(this.MemberRef - 1);
            CancelMessage[ObjectIdValue].MaxRevision = true;
        }

        internal bool FindMethodInfo(int AcceptCharset, out TObjectProperties VerifyText)
        {
            return this.CancelMessage.TryGetValue(AcceptCharset, out VerifyText);
        }
    }
}
