/*
 * Wraps an optional TPdfSignature. When one is given, a single LeafDimCon entry is added to a
 * Facebook list and the two low bits of SentTotal are set. ClampToByte writes output only when
 * that list is non-empty. It calls TestFlow first so the lazily cached ILOnly number is set before
 * it is used. ResolveBase and OnReceiving act only when the requested page matches the signature's
 * page from AddGetRoute.
 */
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class VimUtil: CaseStatement
	{
		int ILOnly = -1;


		readonly int SentTotal = 0;
		readonly Facebook TopPadding = new Facebook();

		[Core.Borrower]
		readonly TPdfSignature TheHttpRequest;
		public VimUtil(TPdfSignature IsReturnValue)
		{
			TheHttpRequest = IsReturnValue;

			if (TheHttpRequest != null)
			{
				TopPadding.ExecuteHandler(new LeafDimCon(TheHttpRequest));
				SentTotal |= 3; //These 2 last bits correspond to signature method.
			}
		}

		internal int TestFlow(SimpleMessage Arguments)
		{
			if (TopPadding.Bookmarks <= 0)
				return -1;


			if (ILOnly < 0)
				ILOnly = Arguments.GitLocalConfig();
			return ILOnly;

		}

		internal void ClampToByte(PortFinder FauxResultPath, SimpleMessage Global, TokenScope KeyToken)
		{
			if (TopPadding.Bookmarks <= 0)
				return;

			// Called only to cache ILOnly, which CreateAsync needs on the next line; otherwise it
			// could still be -1.
			TestFlow(Global);

			ZoomTool.CreateAsync(Global, FauxResultPath, ILOnly);

			ResumeJob(FauxResultPath);

			EnumTest(FauxResultPath, TPdfToken.FieldsName, TopPadding.AppendRules(FauxResultPath, Global, false));
			EnterRunning(FauxResultPath, TPdfToken.SigFlagsName, SentTotal);
			ChooseNextTest(FauxResultPath);

			ZoomTool.TestFindModulo(FauxResultPath);
			TopPadding.TestEvalNoArgs(FauxResultPath, Global, KeyToken);
		}

		internal static int AddGetRoute(TPdfSignature DecimalValue, int ProcessName)
		{
			int Page = 0;

			TPdfVisibleSignature TheVisibleSignature = DecimalValue as TPdfVisibleSignature;
			if (TheVisibleSignature != null)
				Page = TheVisibleSignature.Page - 1;

			// Visible signatures give a 1-based page, and other signatures keep 0. Any value out
			// of range falls back to the last page. With 5 pages, page 9 becomes index 8, which is
			// clamped to 4. Page 0 becomes -1, which is also clamped to 4.
			if (Page < 0 || Page >= ProcessName)
				Page = ProcessName - 1;
			return Page;			
		}

		internal string ResolveBase(PortFinder IsPrimitive, SimpleMessage FaqBlank, int ResultString, int CaseLabels)
		{
			if (AddGetRoute(TheHttpRequest, CaseLabels) != ResultString)
				return string.Empty;

			return TopPadding.AppendRules(IsPrimitive, FaqBlank, true);
		}

		internal bool OnReceiving(int RecentData, int CanToggle)
		{
			if (AddGetRoute(TheHttpRequest, CanToggle) != RecentData)
				return false;

			return TopPadding.UseLogger();
		}


		internal int RotateImage(PortFinder IsZeroInteger, SimpleMessage Mimetypes)
		{
			return TopPadding.IsComAttribute(IsZeroInteger, Mimetypes);
		}

		internal void ConnectSslTo(PortFinder StorageSize)
		{
			TopPadding.IsComImport(StorageSize);
		}

	}
}
