/*
 * Append-only list of Tokens: entries are added with MoreSpecific, read back by zero-based index,
 * and counted through AcceptTypes.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class MongoGridFS
    {
        private List<Tokens> Items;

        internal MongoGridFS()
            : base()
        {
            Items = new List<Tokens>();
        }

        public void MoreSpecific(Tokens token)
        {
            Items.Add(token);
        }

        public Tokens this[int index]
        {
            // Out-of-range indexes throw from the underlying List.
            get { return (Tokens)Items[index]; }
        }

        public int AcceptTypes
        {
            get { return Items.Count; }
        }
    }
}
