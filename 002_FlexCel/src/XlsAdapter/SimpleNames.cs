/*
 * Value type that holds seven flags, a number, a color and a string. GetCtorArgs builds the
 * default: flags off, the number set to Soap12 (10), an automatic color and an empty string.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <exclude/>
	internal struct SimpleNames
	{
        internal const int Soap12 = 10;
        internal bool HTBOTTOMRIGHT;
        internal bool LabelInputHist;
        internal bool CorAppDomain;
        internal bool PipeConnected;
        internal bool ElementEnd;
        internal bool ModalPrompt;
        internal bool TickPending;
        internal int AcceptEncoding;
        internal TExcelColor Presenter;
        internal string STXBUFFER;

		internal static SimpleNames GetCtorArgs()
		{
			// Every field is set by hand because the struct is not created with new; a new field
			// must be assigned here or the code will not compile.
			SimpleNames Returnvalue;

            Returnvalue.HTBOTTOMRIGHT = false;
            Returnvalue.LabelInputHist = false;
            Returnvalue.CorAppDomain = false;
            Returnvalue.PipeConnected = false;
            Returnvalue.ElementEnd = false;
            Returnvalue.ModalPrompt = false;
            Returnvalue.TickPending = false;
            Returnvalue.AcceptEncoding = Soap12;
            Returnvalue.Presenter = TExcelColor.Automatic;
            Returnvalue.STXBUFFER = string.Empty;

			return Returnvalue;
		}
	}
}
