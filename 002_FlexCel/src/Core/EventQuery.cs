/*
 * Three small holders. EventQuery pairs an ExcelFile with an optional string and three integers,
 * and LuisEntities keeps a growable list of TCellRef arrays. MyService is a struct of two integers
 * compared by value.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class EventQuery
	{
		[Borrower]
        public ExcelFile FirstString;
        internal string IndexDir;
		internal int Chunk0;
		internal int BotToUser;
		internal int Thumbsup;

        /// <summary>
        /// Chains to the full constructor with a null string.
        /// </summary>
        internal EventQuery(ExcelFile AddMethod, int DateTimeField, int UnsavedValue, int TwitterSearch)
			: this(AddMethod, null, DateTimeField, UnsavedValue, TwitterSearch)
		{
		}

        internal EventQuery(ExcelFile IsSealed, string ReqStream, int OptionKeyword, int Factories, int IsDefinition)
        {
            FirstString = IsSealed;
            IndexDir = ReqStream;
            Chunk0 = OptionKeyword;
            BotToUser = Factories;
            Thumbsup = IsDefinition;
        }
	}

    internal class LuisEntities
    {
        /// <summary>
        /// Each entry is one TCellRef array. IndexerSetter reads positions 0 and 1 of every entry.
        /// </summary>
        TCellRef[][] UploadDate;

        internal LuisEntities(TCellRef[] EmptyMember)
        {
            UploadDate = new TCellRef[1][];
            UploadDate[0] = EmptyMember;
        }

        /// <summary>
        /// ToArray copies the list's current entries, so later changes to the list are not seen
        /// here.
        /// </summary>
        internal LuisEntities(List<TCellRef[]> CanSet)
        {
            UploadDate = CanSet.ToArray();
        }

        /// <summary>
        /// Puts the other instance's entries after this one's in a new array. The TCellRef arrays
        /// themselves are shared, not copied.
        /// </summary>
        internal void OnEndClose(LuisEntities AskForTitle)
        {
            TCellRef[][] SEQWt87S = new TCellRef[UploadDate.Length + AskForTitle.UploadDate.Length][];
            Array.Copy(UploadDate, 0, SEQWt87S, 0, UploadDate.Length);
            Array.Copy(AskForTitle.UploadDate, 0, SEQWt87S, UploadDate.Length, AskForTitle.UploadDate.Length);
            UploadDate = SEQWt87S;
        }

        internal int TextView
        {
            get
            {
                return UploadDate.Length;
            }
        }

        internal TCellRef[] this[int AddNewLayer]
        {
            get { return UploadDate[AddNewLayer]; }
        }

        /// <summary>
        /// Returns true as soon as any entry's first two refs differ, either by Defaulto reference
        /// or by FireMethod, so every entry needs at least two refs. With no entries it returns
        /// false.
        /// </summary>
        internal bool IndexerSetter()
        {
            for (int i = 0; i < UploadDate.Length; i++)
            {
                if (!ReferenceEquals(UploadDate[i][0].Defaulto, UploadDate[i][1].Defaulto) || UploadDate[i][0].FireMethod != UploadDate[i][1].FireMethod)
                {
                    return true;
                }
            }
            return false;
        }

    }

    struct MyService
    {
        internal int AssemblyRef;
        internal int OAKLEY1024;

        internal MyService(int DrawFrame, int Quality)
        {
            AssemblyRef = DrawFrame;
            OAKLEY1024 = Quality;
        }

        //must match operators ==, !=, Equals and GetHashCode 
        internal bool GetExtent1(int SectionType, int ConventionPack)
        {
            return (AssemblyRef == SectionType && OAKLEY1024 == ConventionPack);
        }

        /// <summary>
        /// True when either number is zero or negative, e.g. (3, 0).
        /// </summary>
        internal bool AsyncStep()
        {
            return (AssemblyRef <= 0 || OAKLEY1024 <= 0); 
        }



        /// <summary>
        /// Any argument that is not a MyService, null included, gives false. Otherwise the result
        /// is the same field comparison as ==.
        /// </summary>
        public override bool Equals(object CommitStampEnd)
        {
            if (!(CommitStampEnd is MyService)) return false;
            return this == (MyService)CommitStampEnd;

        }

        public static bool operator == (MyService SalePrice, MyService ExternToken)
        {
            return (SalePrice.AssemblyRef == ExternToken.AssemblyRef &&
                SalePrice.OAKLEY1024 == ExternToken.OAKLEY1024);
        }

        public static bool operator != (MyService SalePrice, MyService ExternToken)
        {
            return (SalePrice.AssemblyRef != ExternToken.AssemblyRef || SalePrice.OAKLEY1024 != ExternToken.OAKLEY1024);
        }

        //must match operators ==, !=, Equals and GetHashCode 
        public override int GetHashCode()
        {
            return Genders.StaticMembers(AssemblyRef, OAKLEY1024);
        }
    }


}
