namespace FlexCel.Render
{
	/// <summary>
	/// Pairs an AnnotationSym with an int, both fixed by the constructor.
	/// </summary>
	internal class CV_LineSection 
	{
        internal AnnotationSym MethodType;
		internal int AnyString;

		internal CV_LineSection(AnnotationSym WebRootUrl, int IsShuttingDown)
		{
			MethodType = WebRootUrl;
			AnyString = IsShuttingDown;
		}
	}
}
