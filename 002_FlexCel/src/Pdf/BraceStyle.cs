/*
 * Immutable value that bundles an attachment's name, text, timestamp and kind with the delegate
 * that provides its data; the constructor only copies each argument into its readonly field.
 */
using System;

namespace FlexCel.Pdf
{
	internal struct BraceStyle
	{
		public readonly TPdfAttachmentDataProviderDelegate MainTryCatch;
		public readonly string Biography;
		public readonly DateTime Timestamp;
		public readonly string DefaultPooled;
		public readonly TPdfAttachmentKind ProjectContent;

		public BraceStyle(string name, string text, DateTime timestamp, TPdfAttachmentKind kind, TPdfAttachmentDataProviderDelegate dataProvider)
		{
			MainTryCatch = dataProvider;
			Biography = name;
			DefaultPooled = text;
			Timestamp = timestamp;
			ProjectContent = kind;
		}
	}
}
