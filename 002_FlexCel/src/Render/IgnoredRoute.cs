/*
 * Pairs a FancyWriter with a TextWriter, both set once by the constructor and read through fields.
 */
namespace FlexCel.Render
{
	internal class IgnoredRoute
	{
		internal FancyWriter RightThumb;
        internal System.IO.TextWriter CreateHandler;

        internal IgnoredRoute(FancyWriter AsObjectId, System.IO.TextWriter InferenceScore)
        {
            this.RightThumb = AsObjectId;
            this.CreateHandler = InferenceScore;
        }
	}
}
