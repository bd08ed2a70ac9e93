/*
 * Bundles the state for one render: the constructor creates fresh helper collections and a
 * LevelsDialog, and keeps the caller's selector, font event and colour. NumSizes is read from
 * whichever TCssInformation ends up stored, the supplied one or a fallback.
 */
using System.IO;

using FlexCel.Core;

namespace FlexCel.Render
{
	internal class Murmur2Unsafe
	{
		public Murmur2Unsafe(TCssInformation Provenance, TSheetSelector COMPLETED, IHtmlFontEvent Gearboxratios, TUIColor PreviousTool)
		{
			this.JobExecDates = COMPLETED;
			this.Notifications = new BundlesHelper();
			this.ParsedFile = new EndpointToken();
			this.CodeGen = new ActionLog();
			this.HASHSET = new TypeOfField();
			this.GettingContent = new MethodAction();
			this.Finally = Gearboxratios;
			// With no CSS information given, one is built with a null writer and a null string, so
			// the CheckedState read below has an object to read from.
			if (Provenance == null)
			{
				this.XWPFNamespace = new TCssInformation((TextWriter)null, (string)null);
			}
			else
			{
				this.XWPFNamespace = Provenance;
			}
			this.NumSizes = this.XWPFNamespace.CheckedState;
			this.AllFiles = PreviousTool;
			this.Required1 = new LevelsDialog();
		}

		internal BundlesHelper Notifications;

		internal EndpointToken ParsedFile;

		internal ActionLog CodeGen;

		internal TypeOfField HASHSET;

		internal MethodAction GettingContent;

		[Borrower]
		internal SparkleKeys NumSizes;

		internal TCssInformation XWPFNamespace;

		[Borrower]
		internal TSheetSelector JobExecDates;

		internal IHtmlFontEvent Finally;

		internal TUIColor AllFiles;

		internal LevelsDialog Required1;

		/// <summary>
		/// The constructor leaves this field and LeftOverBytes unset, so both start null.
		/// </summary>
		internal UnixNewLine ErrorMode;

		internal ViewController LeftOverBytes;
	}
}
