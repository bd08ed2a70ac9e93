/*
 * A comment annotation built on OrderDto: it stores the comment text and properties and writes the
 * annotation entries between the base class's CreateBuffer and WriteHeader calls.
 */
namespace FlexCel.Pdf
{
    internal class XorBlendOp : OrderDto
    {
        private readonly string WithSuffix;
        private readonly TPdfCommentProperties AsyncWaitEvent;
        internal XorBlendOp(double Integer, double BodyExpression, double Mimetypes, double PaddingTop, string AnIEnumerable, TPdfCommentProperties FirstExtent)
            : base(Integer, BodyExpression, Mimetypes, PaddingTop)
        {
            WithSuffix = AnIEnumerable;
            AsyncWaitEvent = FirstExtent;
        }

        internal override int IsContributing(Return IssuedUtc)
        {
            // The base call runs for its side effects and its result is dropped; the value
            // returned is Projections.
            base.IsContributing(IssuedUtc);
            return Projections;
        }


        internal override void ReadTableHeap(AsyncAction Anonymous, Return TraceOutput, Heartbeat AsInt64)
        {
            CreateBuffer(Anonymous, TraceOutput);
            // The type and icon enum values are written as PDF names by prefixing a slash to the
            // text that TestJSMode returns.
            DateAuto.Current(Anonymous, TPdfToken.SubtypeName, "/" + FlexCel.Core.ActionCallBase.TestJSMode(typeof(TPdfCommentType), AsyncWaitEvent.CommentType));
            DateAuto.ToAbsoluteUrl(Anonymous, TPdfToken.ContentsName, WithSuffix);
            DateAuto.Current(Anonymous, TPdfToken.NameName, "/" + FlexCel.Core.ActionCallBase.TestJSMode(typeof(TPdfCommentIcon), AsyncWaitEvent.Icon));
            // Opacity is written under CA only when the writer's OAuthVersion is true.
            if (Anonymous.OAuthVersion)
                DateAuto.Current(Anonymous, TPdfToken.CAName, HmacAlgorithms.OnScrollEvent(AsyncWaitEvent.Opacity));
            WriteHeader(Anonymous, TraceOutput);
        }
    }
}
