using FlexCel.Render;


namespace FlexCel.Pdf
{
	#region internal class CodeAction

	/// <summary>
	/// Represents an action on the pdf, like drawing a string, exporting an svg, etc.
	///This is independent of the actual output media, and can be used to clone an output.
	///Of course, some actions will be able to be processed on some backgrounds and not in others.
	///For example. This allows FlexCel to do n-up prints of pdfs.
	/// </summary>
	internal class CodeAction
	{		
		#region Public
		/// <summary>
		/// Empty constructor; the class holds no state or behavior.
		/// </summary>
		public CodeAction()
		{
		}       		     	
		#endregion
	}
	#endregion

}
