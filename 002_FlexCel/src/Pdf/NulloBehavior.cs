/*
 * Pairs a string with a function that takes a ComponentDTO and a CatchClause and returns a string;
 * both are set once and are read-only.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct NulloBehavior
    {
        public readonly string ServerUserKey;
        public readonly Func<ComponentDTO, CatchClause, string> CurrentCall;

        public NulloBehavior(string Contexts, Func<ComponentDTO, CatchClause, string> EventHour)
        {
            this.ServerUserKey = Contexts;
            this.CurrentCall = EventHour;
        }
    }
}
