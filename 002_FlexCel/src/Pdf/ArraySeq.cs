/*
 * Writes a link annotation whose action lives in a second object. The constructor keeps the raw
 * text for Contents and also builds a literal form of it: the text's ASCII bytes go through
 * Joiner.IListRemoveAt, and the result is wrapped in the open and close string tokens.
 * FinalizeResult must run before CalculateJDate, because it takes the number of the action object
 * that the A entry points to and that ShowBubble then writes.
 */
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class ArraySeq : SystemHeaders
    {
        private readonly string LeftPadding;
        private readonly string AllPluginTypes;
        private int FilterSettings;

	    internal ArraySeq(double MemberFinder, double ThreadPoolType, double Substring, double TotalBytesSent, string HasArglist)
            : base(MemberFinder, ThreadPoolType, Substring, TotalBytesSent)
        {
            byte[] Data = Joiner.IListRemoveAt(EncodingHelper.ASCII.GetBytes(HasArglist));
            LeftPadding = TPdfTokens.GetString(TPdfToken.OpenString) + EncodingHelper.ASCII.GetString(Data, 0, Data.Length) + TPdfTokens.GetString(TPdfToken.CloseString);
            AllPluginTypes = HasArglist;
        }

		internal override int FinalizeResult(AnyActionMatch TablePrefix)
		{
			base.FinalizeResult(TablePrefix);
			// Taken right after the base class takes the annotation's own number (DisposeMe).
			// CalculateJDate and ShowBubble both use it, and it stays 0 if FinalizeResult was
			// never called.
			FilterSettings = TablePrefix.PeekUpperChar();

			return DisposeMe;
		}

        internal override void CalculateJDate(BaseSource MidName, AnyActionMatch TestProperty1, OneRowTable Percent)
		{
			TraceWindow(MidName, TestProperty1);

			ToNative(MidName, TPdfToken.SubtypeName, TPdfToken.LinkName);
		    StopService(MidName, TPdfToken.AName, TagController.SwitchOverBool(FilterSettings));

            TypeDefField(MidName, TPdfToken.ContentsName, AllPluginTypes);
		    EncryptWith(MidName, TestProperty1);
		    ShowBubble(MidName, TestProperty1);
		}

        private void ShowBubble(BaseSource CanTransform, AnyActionMatch Groups)
        {
            TagController.UploadTextFile(Groups, CanTransform, FilterSettings);
            RunAsPrompt(CanTransform);
            // The action object's body is the LinkData format, with the wrapped literal as its
            // only argument.
            BoxedDateTime.SetStartMode(CanTransform, string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.LinkData), LeftPadding));
            IsNegative(CanTransform);
            TagController.IsInvocable(CanTransform);
        }
    }
}
