/*
 * Records content tags and later writes them as an array object. AddContentTag writes a dictionary
 * through BeforeTest, with a K value and a Pg entry that refers to object Ldelema, and it
 * remembers SnapshotAge in the slot RotateCCW. LoadBitmap then writes all remembered slots as one
 * array object in slot order and returns that object's number. Slots that were never set are
 * written as null.
 */
namespace FlexCel.Pdf
{
    #region using
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    #endregion


    #region Choice
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
    internal class Choice : Parsers, IPdfPageTagger
    {
        private int Ldelema;

        /// <summary>
        /// Indexed by RotateCCW. Slots that are never assigned stay -1 and come out as null in
        /// LoadBitmap.
        /// </summary>
        private List<int> ProxyDefault;

        public Choice(CatchClause RootUrl, XshdSpan ReferenceList, Type1Point1 Screen, int AsBoolean)
            : base(RootUrl, ReferenceList, Screen)
        {
            this.Ldelema = AsBoolean;
            this.ProxyDefault = new List<int>();
        }

        public void AddContentTag(
            int SnapshotAge,
            int CorFunction,
            int RotateCCW,
            string CommentUri,
            string AboutMe
        )
        {
            this.BeforeTest(
                SnapshotAge,
                CorFunction,
                CommentUri,
                AboutMe,
                delegate
                {
                    SqlCeDialect.TryFindColumn(this.PrefixElement, TPdfToken.KName, RotateCCW);

                    SqlCeDialect.DetectFileType(this.PrefixElement, TPdfToken.PgName, DockedPane.SchemaChanged(Ldelema));
                }
                );

            // Pads the list so the index exists. Example: with Count 2 and RotateCCW 4, three -1
            // entries are added, and then slot 4 receives SnapshotAge.
            while (this.ProxyDefault.Count <= RotateCCW)
            {
                this.ProxyDefault.Add(-1);
            }

            this.ProxyDefault[RotateCCW] = SnapshotAge;
        }

        internal int LoadBitmap()
        {
            // When nothing has been recorded, no object is written, and -1 is returned in place of
            // an object number.
            if (this.ProxyDefault.Count <= 0)
            {
                return -1;
            }

            // This is the object number of this Object.
            int ObjId = this.Filter2.ConvertCast();


            DockedPane.Calculate(Filter2, this.PrefixElement, ObjId);

            FancyReader.EnumeratorTest(this.PrefixElement, BarResolver.GetMethodInfo(TPdfToken.OpenArray));
            foreach (int i in this.ProxyDefault)
            {
                // Negative entries are the padding that AddContentTag adds for skipped indexes.
                if (i < 0)
                {
                    FancyReader.CreateDirsTest(this.PrefixElement, BarResolver.GetMethodInfo(TPdfToken.NullText));
                }
                else
                {
                    DockedPane.InitResolver(this.PrefixElement, i);
                }
            }
            FancyReader.CreateDirsTest(this.PrefixElement, BarResolver.GetMethodInfo(TPdfToken.CloseArray));

            DockedPane.MergeImpl(this.PrefixElement);

            return ObjId;
        }
    }
    #endregion
}
