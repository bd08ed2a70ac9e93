/*
 * Pairs a column name, held in Primary, with its caption, held in CommandStore, for merged column
 * lists.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal struct MongoSymbol
    {
        public string Primary;
        public string CommandStore;

        public MongoSymbol(string aName, string aCaption)
        {
            CommandStore = aCaption;
            Primary = aName;
        }
    }
}
