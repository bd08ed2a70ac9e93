/*
 * Tracks a single document signature for PDF output. When a signature is given, its data goes into
 * Stencil and SigFlags becomes 3. HandleAsync then writes a dictionary with Fields and SigFlags
 * under an object id that DrawRectangle allocates once. GetRawStats picks the zero-based page for
 * the signature, and DecrementTest and ConvertNodes only delegate to Stencil for that page.
 */
using FlexCel.Core;


namespace FlexCel.Pdf
{
	#region EmittedLinkTo
	internal class EmittedLinkTo :AnyActionMatch
	{
		private int FormId;
		private int SigFlags;
		private StringConstant Stencil;
		private TPdfSignature NeedsRelayout;

		public EmittedLinkTo(TPdfSignature signature)
		{
			FormId = -1;
			SigFlags = 0;
			Stencil = new StringConstant(); ;
			NeedsRelayout = signature;

			if (NeedsRelayout != null)
			{
				Stencil.TestExcept(new MvxApplication(NeedsRelayout));
				// In a PDF AcroForm dictionary, SigFlags 3 sets both the SignaturesExist and
				// AppendOnly bits.
				SigFlags = 3;
			}
		}

		/// <summary>
		/// Returns -1 while Stencil.Customers is not positive; otherwise reserves the id on the
		/// first call and returns that same id on every later call.
		/// </summary>
		internal int DrawRectangle(BinderWrapper XRef)
		{
			if (Stencil.Customers <= 0) return -1;
			if (FormId < 0)
				FormId = XRef.FileSearch();

			return FormId;
		}

		internal void HandleAsync(OwinConstants TheObject, BinderWrapper XRef, XmlBamlNode ResourceDictionary)
		{
			if (Stencil.Customers <= 0) return;

			DrawRectangle(XRef);
			FooRegistry.ShowStats(XRef, TheObject, FormId);
			AnyActionMatch.GetLocalCount(TheObject);

			AnyActionMatch.CreateBaseName(TheObject, TPdfToken.FieldsName, Stencil.GetHypothesis(TheObject, XRef, false));
			AnyActionMatch.ClassNameTest(TheObject, TPdfToken.SigFlagsName, SigFlags);

			AnyActionMatch.EndObject(TheObject);
			FooRegistry.SkipsComments(TheObject);

			 Stencil.OnGetCompleted(TheObject, XRef, ResourceDictionary);
		}

		/// <summary>
		/// Example with pageCount 3: visible Page 1 gives 0; Page 0 or 5 falls out of range and
		/// gives the last page, 2; a non-visible signature gives 0. With pageCount 0 the result is
		/// -1.
		/// </summary>
		internal static int GetRawStats(TPdfSignature signature, int pageCount)
		{
			int nPage = 0;
			TPdfVisibleSignature vis = signature as TPdfVisibleSignature;
			if (vis != null)
			{
				nPage = vis.Page - 1;
			}
			if (nPage < 0 || nPage >= pageCount) nPage = pageCount - 1;
			return nPage;
		}

		internal string DecrementTest(OwinConstants s, BinderWrapper bw, int page, int pageCount)
		{
			if (GetRawStats(NeedsRelayout, pageCount) != page) return string.Empty;

			return Stencil.GetHypothesis(s, bw, true);
		}

		internal bool ConvertNodes(int page, int pageCount)
		{
			int npage = GetRawStats(NeedsRelayout, pageCount);

			if (npage != page) return false;

			 return Stencil.GetPeopleXDoc();
		}

	  

		internal int NumberFromText(OwinConstants w, BinderWrapper xRef)
		{
			return Stencil.GoToFile2(w, xRef);
		}

		internal void CompareAlias(OwinConstants w)
		{
			Stencil.Int128Mul(w);
		}
	}

	#endregion
}
