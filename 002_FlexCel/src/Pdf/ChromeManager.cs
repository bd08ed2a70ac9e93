using System;

namespace FlexCel.Pdf
{
	///<summary>
	///Structure to hold attachment information.
	///</summary>
	internal struct ChromeManager
	{
		#region Variables
		/// <summary>
		/// Method that returns the data of the attachment.
		/// </summary>
		public readonly TPdfAttachmentDataProviderDelegate MachineKeyImpl;

		/// <summary>
		/// Reference for this file.
		/// </summary>
		public readonly string ParentItem;

		/// <summary>
		/// Modification date.
		/// </summary>
		public readonly DateTime VerbatimBit;

		/// <summary>
		/// Human readable description of this file.
		/// </summary>
		public readonly string FastCall;

		/// <summary>
		/// Kind of the attachment.
		/// </summary>
		public readonly TPdfAttachmentKind Criteria;
		#endregion

		/// <summary>
		/// Structure to hold attachment information.
		/// </summary>
		/// <param name="InvalidXri">Reference for this file.</param>
		/// <param name="Dropped">Human readable description of this file.</param>
		/// <param name="ScopeCompleted">Modification date.</param>
		/// <param name="Favicon">Kind of the attachment.</param>
		/// <param name="ShowModuleName">Method that returns the data of the attachment.</param>
		public ChromeManager(string InvalidXri, string Dropped, DateTime ScopeCompleted, TPdfAttachmentKind Favicon, TPdfAttachmentDataProviderDelegate ShowModuleName)
		{
			MachineKeyImpl = ShowModuleName;
			ParentItem = InvalidXri;
			FastCall = Dropped;
			VerbatimBit = ScopeCompleted;
			Criteria = Favicon;
		}
	}
}
