/*
 * Tags page content. Each AddContentTag writes a structure element whose kid is the id given as
 * the third argument and whose page is the object Selector, then records the element's object
 * number in that id's slot. GetPrecision later writes one array object listing those numbers by
 * id, with null for gaps. It returns the array's object number, or -1 when nothing was tagged.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// A default tagger for a Page.
	/// </summary>
	internal class RequestMessage: RedEyeRemove, IPdfPageTagger
	{
        private readonly int Selector;

		private readonly List<int> EmailPrompt;

        [SuppressMessage("ReSharper", "ConvertIfStatementToConditionalTernaryExpression")]
		public RequestMessage(PortFinder aRedPdf, SimpleMessage aRedTagOptions, CachedResponse aRedTagPdf, int aParentDocumentTag) : base(aRedPdf, aRedTagOptions, aRedTagPdf)
        {
            Selector = aParentDocumentTag;
			EmailPrompt =new List<int>();
        }

		public void AddContentTag(int aObjNum, int aObjectCountAndMcid, int aUsePreviousPageRef, string s, string aAlt)
        {
            AjaxRequest(aObjNum, aObjectCountAndMcid, s, aAlt, () =>
            {
                CaseStatement.EnterRunning(DockBarRight, TPdfToken.KName, aUsePreviousPageRef);
                CaseStatement.EnumTest(DockBarRight, TPdfToken.PgName, ZoomTool.TriggerFired(Selector));
            });

            // Pads the list with -1 so the slot exists. For example, ids 0 and 3 leave slots 1 and
            // 2 at -1, which are written as null later.
            while (EmailPrompt.Count <= aUsePreviousPageRef)
			{
				EmailPrompt.Add(-1);
			}
            // A repeated id overwrites the object number recorded earlier.
            EmailPrompt[aUsePreviousPageRef] = aObjNum;
        }

        internal int GetPrecision()
		{
			if (EmailPrompt.Count <= 0) return -1;
			// The array gets a fresh number from the options before its object is started, and
			// that number is what the method returns.
			int lRef = RedirectUrl.GitLocalConfig();
			ZoomTool.CreateAsync(RedirectUrl, DockBarRight, lRef);
            _FILETIME.CharNoCast(DockBarRight, TPdfTokens.GetString(TPdfToken.OpenArray));
			foreach(int i in EmailPrompt)
			{
				if (i < 0)
				{
                    _FILETIME.FromExpression(DockBarRight, TPdfTokens.GetString(TPdfToken.NullText));
					continue;
				}
				else
				{
                    ZoomTool.BitXor(DockBarRight, i);
				}
			}
            _FILETIME.FromExpression(DockBarRight, TPdfTokens.GetString(TPdfToken.CloseArray));
			ZoomTool.TestFindModulo(DockBarRight);
			return lRef;
		}

    }
}
