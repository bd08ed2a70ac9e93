/*
 * Applies one SharpenData list when each position of an OpenIdLogin sequence, from 0 on, passes
 * its FakeView check, with optional checks before and after. Setup sizes and fills the three
 * FakeView arrays (ProbingMode for the main part, Reclen before it, TextLoader after it) and
 * Verbose. ListFiles and WriteLiteralTo run GenArgArray and pass the matched length to the
 * WeirdEndPoint helpers.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class ViewModel2 : WeirdEndPoint
    {
        #region Variables
        /// <summary>
        /// Reclen and TextLoader are optional, and their checks are skipped when they are null;
        /// ProbingMode and Verbose must be created before any matching.
        /// </summary>
        FakeView[] Reclen;
        FakeView[] ProbingMode;
        FakeView[] TextLoader;
        SharpenData[] Verbose;
        #endregion
    
        #region Internal methods
        internal void CreateWriter(int LocalVariables)
        {
            Reclen = new FakeView[LocalVariables];
        }

        internal void ClassInit(int Responses)
        {
            ProbingMode = new FakeView[Responses];
        }

        internal void FindWord2(int ExprClassName)
        {
            TextLoader = new FakeView[ExprClassName];
        }

        internal void GetSentences3(int TaskIndexes, FakeView Postcode)
        {
            Reclen[TaskIndexes] = Postcode;
        }

        internal void AddJob(int Accuracy, FakeView Cancel)
        {
            ProbingMode[Accuracy] = Cancel;
        }

        internal void ParseTens(int ErrorException, FakeView TokenAccessKey)
        {
            TextLoader[ErrorException] = TokenAccessKey;
        }

        internal void ReadFlyweight(int StartYear)
        {
            Verbose = new SharpenData[StartYear];
        }

        internal void ReplyUpdated(int MemberNames, SharpenData PrivateSetter)
        {
            Verbose[MemberNames] = PrivateSetter;
        }
        #endregion
    
        #region Abstract Methods

        public override bool ListFiles(OpenIdLogin InnerSelector, WorkerRole Posted, int Deleted, PixelOp IsConstructor, ushort FlushTimeout)
        {
            int lastMatch;
            if (!GenArgArray(InnerSelector, IsConstructor, FlushTimeout, out lastMatch)) return false;
            // lastMatch is the last main-part position, so lastMatch + 1 counts from position 0.
            // For example, two checks with one skipped item between them end at position 2 and
            // pass 3.
            GetStackValue(Verbose, InnerSelector, Posted, Deleted, lastMatch + 1, IsConstructor);
            return true;
            
        }

        public override bool WriteLiteralTo(OpenIdLogin DefaultOffset, WorkerRole AccessorAdd, int RealObject, int[] Polygons, int IsLastPage, PixelOp MemberFinder, ushort ButtonWidget)
        {
            int lastMatch;
            if (!GenArgArray(DefaultOffset, MemberFinder, ButtonWidget, out lastMatch)) return false;

            AddSeats(Verbose, DefaultOffset, AccessorAdd, RealObject, lastMatch + 1, Polygons, IsLastPage, MemberFinder);
            return true;
        }

        private bool GenArgArray(OpenIdLogin PublishedDate, PixelOp GroupKeyword, ushort ReturnToken, out int FavoriteSiteId)
        {
            // Starts at -1 so that the first increment reads position 0.
            FavoriteSiteId = -1;
           
            int j = 0;
            // Each FakeView must give a non-negative DocInfo for its value. Values that
            // PixelOp.DrawSpline skips move the position but not j. An empty ProbingMode leaves
            // the result at -1, so a count of 0 is passed on.
            while (j < ProbingMode.Length)
            {
                FavoriteSiteId++;
                if (PublishedDate.IsEnum(FavoriteSiteId)) return false;
                ushort ch1 = PublishedDate.LookupAlias(FavoriteSiteId);
                if (GroupKeyword.DrawSpline(ch1, ReturnToken)) continue;
                if (ProbingMode[j].DocInfo(ch1) < 0) return false;
                j++;
            }

            if (Reclen != null)
            {
                int i = 0;
                j = 0;
                while (j < Reclen.Length)
                {
                    // i is decremented before each read, so the backward check always reads -1, -2
                    // and so on, whatever position the main part ended at.
                    i--;
                    if (PublishedDate.IsEnum(i)) return false;
                    ushort ch1 = PublishedDate.LookupAlias(i);
                    if (GroupKeyword.DrawSpline(ch1, ReturnToken)) continue;
                    if (Reclen[j].DocInfo(ch1) < 0) return false;
                    j++;
                }
            }

            if (TextLoader != null)
            {
                // The check after starts just past the last main-part position. There is no early
                // length test; IsEnum checks each position as it is read.
                int i = FavoriteSiteId;
                j = 0;
                while (j < TextLoader.Length)
                {
                    i++;
                    if (PublishedDate.IsEnum(i)) return false;
                    ushort ch1 = PublishedDate.LookupAlias(i);
                    if (GroupKeyword.DrawSpline(ch1, ReturnToken)) continue;
                    if (TextLoader[j].DocInfo(ch1) < 0) return false;
                    j++;
                }
            }
            return true;
        }
        #endregion
    }
}
