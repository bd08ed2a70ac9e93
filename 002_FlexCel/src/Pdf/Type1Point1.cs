/*
 * Writes the structure tree root and its two companion objects. AddNextItems writes the root
 * dictionary, which holds the object number fixed by OnFrameEnter, the kids collected through
 * ToSnakeCase, and references to a parent tree and a role map whose numbers it obtains beforehand.
 * After closing the root it writes those two objects. The parent tree lists each PushNegation
 * entry's key with a reference, and the IPdfTagActions callback fills the role map through a
 * SimpleServer. OnFrameEnter can run earlier so that children can refer to the root before it is
 * written.
 */
namespace FlexCel.Pdf
{
    #region Using Directives

    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;

    using FlexCel.Core;
    #endregion

    #region Class Type1Point1

    internal class Type1Point1
    {
        /// <summary>
        /// Holds -1 until OnFrameEnter first runs. After that, every later call gets that same
        /// object number.
        /// </summary>
        private int PageLocation = -1;
        /// <summary>
        /// Object numbers of the root's kids, in the order ToSnakeCase received them.
        /// </summary>
        private List<int> BeforeRequest = new List<int>();
        public void AddNextItems(CatchClause ReadBufferFull, XshdSpan ILStart, PushNegation Directories, IPdfTagActions DefaultTag)
        {
            // All output for the tree is written between this call and WriteDateTime at the end.
            ReadBufferFull.TimeInsert(ILStart);

            // Makes sure the root has an object number even if nothing asked for one earlier.
            OnFrameEnter(ILStart);

            DockedPane.Calculate(ILStart, ReadBufferFull, PageLocation);
            SqlCeDialect.EvenPow(ReadBufferFull);

            CreateResolved(ReadBufferFull, BeforeRequest);

            // Both numbers are taken before the root is closed, so the root can refer to objects
            // that are written after it.
            int ParentStructKeyValue = ILStart.ConvertCast();
            // The next key is one past VerifyMD5; for example, 4 gives 5.
            ErrorMessage1(ReadBufferFull, ILStart, ParentStructKeyValue, Directories.VerifyMD5 + 1);

            int RoleMapValue = ILStart.ConvertCast();
            CommentsInUrl(ReadBufferFull, ILStart, RoleMapValue);

            SqlCeDialect.LoadCodeFor(ReadBufferFull, TPdfToken.TypeName, TPdfToken.StructTreeRootName);

            SqlCeDialect.AddUIElement(ReadBufferFull);
            DockedPane.MergeImpl(ReadBufferFull);

            // Written after the root is closed, using the numbers obtained above.
            ClearTake(ReadBufferFull, ILStart, ParentStructKeyValue, Directories);
            ReadTag(ReadBufferFull, ILStart, RoleMapValue, DefaultTag);

            ReadBufferFull.WriteDateTime(ILStart);
        }

        /// <summary>
        /// Writes a K entry: nothing for no items, a single reference for one item, and an array
        /// for more. Each reference is written one step late, once the next item shows whether an
        /// array is needed. Example: 7, 9 writes K, then [, ref 7, then ref 9 and ].
        /// </summary>
        internal static void CreateResolved(CatchClause InitLocals, IEnumerable<int> CompareToValue)
        {
            // A null sequence writes no K entry at all.
            if (CompareToValue == null) return;
            int count = 0;
            int refNum = 0;

            foreach (int i in CompareToValue)
            {
                if (count == 0)
                {
                    FancyReader.EnumeratorTest(InitLocals, BarResolver.GetMethodInfo(TPdfToken.KName));
                }
                if (count > 0)
                {
                    if (count == 1)
                    {
                        FancyReader.EnumeratorTest(InitLocals, BarResolver.GetMethodInfo(TPdfToken.OpenArray));
                    }
                    FancyReader.CreateDirsTest(InitLocals, DockedPane.SchemaChanged(refNum)); //we grab the old ref values at this point, so we write count-1
                }
                refNum = i;
                count++;
            }

            // A single kid is written as a direct reference after a space, not inside an array.
            if (count == 1)//single
            {
                FancyReader.EnumeratorTest(InitLocals, " ");
            }
            if (count > 0)
            {
                FancyReader.EnumeratorTest(InitLocals, DockedPane.SchemaChanged(refNum)); //we grab the old ref values at this point.
            }

            if (count > 1)//Kids
            {
                FancyReader.EnumeratorTest(InitLocals, BarResolver.GetMethodInfo(TPdfToken.CloseArray));
            }
        }

        /// <summary>
        /// Writes the ParentTree reference and ParentTreeNextKey into the open root dictionary.
        /// </summary>
        private void ErrorMessage1(CatchClause GrandChildInt, XshdSpan ContentLength, int SessionState, int RBracketToken)
        {
            SqlCeDialect.DetectFileType(GrandChildInt, TPdfToken.ParentTreeName, DockedPane.SchemaChanged(SessionState));

            SqlCeDialect.TryFindColumn(GrandChildInt, TPdfToken.ParentTreeNextKeyName, RBracketToken);
        }

        /// <summary>
        /// Writes the parent tree object as a dictionary with a Nums array of key and reference
        /// pairs.
        /// </summary>
        private void ClearTake(CatchClause Writers, XshdSpan OrderType, int VersionMinor, PushNegation DeletedSize)
        {
            DockedPane.Calculate(OrderType, Writers, VersionMinor);
            SqlCeDialect.EvenPow(Writers);

            FancyReader.EnumeratorTest(Writers, BarResolver.GetMethodInfo(TPdfToken.NumsName));
            //Write parent tags. This line of code is similar to the page tags one, but we are using
            //arrays here, instead of indirect relationships.
            FancyReader.EnumeratorTest(Writers, BarResolver.GetMethodInfo(TPdfToken.OpenArray));
            for (int i = 0; i < DeletedSize.Corlib; i++)
            {
                Job1Listener b = DeletedSize[i];
                // Entries with a negative key or a negative reference are left out of Nums.
                if (b.NavPage2 >= 0 && b.ChunkId >= 0)
                {
                    FancyReader.EnumeratorTest(Writers, b.NavPage2.ToString(CultureInfo.InvariantCulture) + " ");
                    FancyReader.CreateDirsTest(Writers, DockedPane.SchemaChanged(b.ChunkId));
                }
            }
            FancyReader.EnumeratorTest(Writers, BarResolver.GetMethodInfo(TPdfToken.CloseArray));

            SqlCeDialect.AddUIElement(Writers);
            DockedPane.MergeImpl(Writers);
        }

        private void CommentsInUrl(CatchClause EventParsing, XshdSpan PauseSession, int Charset)
        {
            SqlCeDialect.DetectFileType(EventParsing, TPdfToken.RoleMapName, DockedPane.SchemaChanged(Charset));
        }

        /// <summary>
        /// Writes the role map object, whose entries come entirely from the callback.
        /// </summary>
        private void ReadTag(CatchClause TagName, XshdSpan ValidatorType, int RefireCount, IPdfTagActions SessionHandle)
        {

            DockedPane.Calculate(ValidatorType, TagName, RefireCount);
            SqlCeDialect.EvenPow(TagName);


            // The callback writes role pairs into this same output through SimpleServer.AddRole.
            SessionHandle.DefineRoles(new SimpleServer(TagName));

            SqlCeDialect.AddUIElement(TagName);
            DockedPane.MergeImpl(TagName);
        }

        /// <summary>
        /// The first call fixes the number, and later calls return it without consulting Drawable.
        /// </summary>
        internal int OnFrameEnter(XshdSpan Drawable) { if (PageLocation < 0) PageLocation = Drawable.ConvertCast(); return PageLocation; }
        internal void ToSnakeCase(int OtherSub) { BeforeRequest.Add(OtherSub); }
    }
    #endregion
}
