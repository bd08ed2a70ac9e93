/*
 * Read-only attachment record: two strings, a date, a kind and a data provider delegate.
 * PInvoke.LoadVimRc3 creates and stores it.
 */
using System;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Summary description for OptionInfo.
	/// </summary>
	internal struct OptionInfo
	{
		public readonly TPdfAttachmentDataProviderDelegate NotIntercepted;
		public readonly string DropData;
		public readonly DateTime EchoInput;
		public readonly string RecOEM;
		public readonly TPdfAttachmentKind SourceFile;
		/// <summary>
		/// The strings are not stored in field order: AssemblyId goes to DropData and Called goes
		/// to RecOEM.
		/// </summary>
		public OptionInfo(string AssemblyId, string Called, DateTime Reject, TPdfAttachmentKind FindNews, TPdfAttachmentDataProviderDelegate UserFlags)
		{
			NotIntercepted	 = UserFlags;
			DropData  = AssemblyId;
			RecOEM = Called;
			EchoInput = Reject;
			SourceFile = FindNews;
		}
	}
}
