/*
 * Holds an optional PDF signature and the CommandB helper built from it, and writes a dictionary
 * with Fields and SigFlags entries only when that helper reports a positive count. The number
 * passed to ErrorMessage4 comes from the generator once and is cached. SigFlags is 3 when a
 * signature was given, else 0. Page-level calls first map the signature to a zero-based page with
 * FromServiceXml and act only on that page.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class TileData: NLogApiMerger
    {
        private int PageNumber1 = -1;
        private readonly int TileMap1 = 0;
        private readonly CommandB ImageHandler1 = new CommandB();
        [Borrower] private readonly TPdfSignature Warps1;

        public TileData(TPdfSignature aSignature)
        {
            Warps1 = aSignature;
            if (Warps1 != null)
            {
                ImageHandler1.MetastreamOf(new ThingTwo(Warps1));
                TileMap1 = 3;
            }
        }

        internal int GenerateMethod(PopType SManager)
        {
            // An empty helper yields -1 instead of fetching and caching a number.
            if (ImageHandler1.ve14af69b548c4fdea80a59adad586f15 <= 0) return -1;
            if (PageNumber1 < 0) PageNumber1 = SManager.TestFunctions();
            return PageNumber1;
        }

        internal void GetObject(SecondChrome aDoc, PopType GenCache, CopyInput cachedData)
        {
            if (ImageHandler1.ve14af69b548c4fdea80a59adad586f15 <= 0) return;
            // Fills PageNumber1 before it is passed on below.
            GenerateMethod(GenCache);
            BodyExpr.ErrorMessage4(GenCache, aDoc, PageNumber1);
            GetTokenSecret(aDoc);
            Intercept(aDoc, TPdfToken.FieldsName, ImageHandler1.GetColors(aDoc, GenCache, false));
            SetEnd(aDoc, TPdfToken.SigFlagsName, TileMap1);
            AddFieldLayout(aDoc);
            BodyExpr.SetUnchecked(aDoc);
            ImageHandler1.HasLineInfo(aDoc, GenCache, cachedData);
        }


        internal static int FromServiceXml(TPdfSignature aSignature, int NumPages)
        {
            int Page = 0;
            TPdfVisibleSignature VSignature = aSignature as TPdfVisibleSignature;
            if (VSignature != null) Page = VSignature.Page - 1;
            // Visible signatures use their Page minus one; out-of-range values fall back to the
            // last page. E.g. Page 0 with 5 pages gives -1, then 4; with 0 pages any signature
            // ends at -1.
            if (Page < 0 || Page >= NumPages)  Page = NumPages - 1;
            return Page;
        }

        internal string GetAccessor(SecondChrome aDoc, PopType GenCache, int PageIndex, int numPages)
        {
            // Other pages get an empty string.
            if (FromServiceXml(Warps1, numPages) != PageIndex) return string.Empty;
            return ImageHandler1.GetColors(aDoc, GenCache, true);
        }

        internal bool TestIndexOf(int PageIndex, int numPages)
        {
            if (FromServiceXml(Warps1, numPages) != PageIndex) return false;
            return ImageHandler1.SendBundle();
        }

        internal int IsMissingType(SecondChrome aDoc, PopType GenCache)
        {
            return ImageHandler1.VerifyBlobMD5(aDoc, GenCache);  
        }

        internal void AddCalendar(SecondChrome aDoc)
        {
            ImageHandler1.NoEndComment(aDoc);  
        }
    }
}
