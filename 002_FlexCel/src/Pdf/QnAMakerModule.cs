using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes role map entries of a tagged pdf.
	/// </summary>
	internal class QnAMakerModule: IPdfRoleTag
	{
		[Borrower]
		readonly AddNoiseEffect ReleaseAccess;

		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		public QnAMakerModule(AddNoiseEffect HttpGone)
		{
			ReleaseAccess = HttpGone;
		}

		#region IPdfRoleTag Members

		public void AddRole(string ObjectsToParse, string BodyEnd)
		{
			// Writes one role map entry as two names.
			DatabaseSchema.TestRgba(ReleaseAccess, "/" + ObjectsToParse + "/" + BodyEnd);
		}
		#endregion
	}
}
