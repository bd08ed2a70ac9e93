/*
 * Holds a HavingClause and the TextWriter paired with it, both stored once by the constructor and
 * read directly.
 */
using FlexCel.Core;
using System.IO;
using System.Drawing.Drawing2D;

namespace FlexCel.Render
{
    internal class CSharpLanguage
    {
        internal HavingClause StateAcquired;
        internal TextWriter Domain;

        internal CSharpLanguage(HavingClause IsCharSetAnsi, TextWriter CommitCalled)
        {
            StateAcquired = IsCharSetAnsi;
            Domain = CommitCalled;
        }
    }
}
