/*
 * An HTML-typed value that sets the result's PrintMetaVar and then runs the base evaluation. The
 * constructor flag chooses which of two CommitsSample values is used.
 */
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Report;

namespace FlexCel.Report
{
    internal class SubModule2: IntegralSet
    {
        private readonly CommitsSample StatusCode;
        internal SubModule2(string Mode, TOneCellValue ResultString, bool FoundStr) : base(Mode, TValueType.Html, -1)
        {
            if (FoundStr)
                StatusCode = CommitsSample.Window;
            else
                StatusCode = CommitsSample.MyBase;
        }
        protected override void HttpGetAsync(int Logger, int WarnDeclared, int EventsPage, int Revision2, GoogleConsumer ProxyTarget)
        {
            // Set before the base evaluation so that the base code already sees the chosen value.
            ProxyTarget.PrintMetaVar = StatusCode;
            base.HttpGetAsync(Logger, WarnDeclared, EventsPage, Revision2, ProxyTarget);
        }
    }
}
