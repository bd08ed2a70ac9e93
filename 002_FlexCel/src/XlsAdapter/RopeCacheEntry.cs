/*
 * Keeps a list that is sorted lazily. IsAtEnd marks it as known sorted; Add and element
 * replacement clear the flag. ToUInt32 sorts by T's default ordering and sets it again, and
 * ValidateDate and Unindent call it on demand. GetOptions and GetTest are empty hooks a subclass
 * can override to follow each item, with its index, as it enters or leaves the list. The remaining
 * members copy all items from another instance, total two per-item sizes, or pass writer arguments
 * on to each non-null item.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    //T must be IComparable.
    internal class RopeCacheEntry<T> : RedBranchVal where T: HostSettings
    {

        #region Variables

        /// <summary>
        /// True while Chunk2 is known to be sorted; a new, empty list starts that way.
        /// </summary>
        protected bool IsAtEnd;
        

        protected List<T> Chunk2; //not sorted always.

        #endregion

        #region Public Methods

        internal RopeCacheEntry()
            : base()
        {
            IsAtEnd = true;
            Chunk2 = new List<T>();
        }

        internal void ExecuteInLock(T Venues)
        {
            Chunk2.Add(Venues);
            // The index passed is that of the new last item, read after the add.
            GetOptions(Venues, ContextInfo - 1);

            if (IsAtEnd) IsAtEnd = false;

        }

        internal void ComputeSHA256(int IsGenericTask, T AccountKey)
        {
            Chunk2.Insert(IsGenericTask, AccountKey);
            // Items at and after IsGenericTask move up one place, and the hook receives the insert
            // index.
            GetOptions(AccountKey, IsGenericTask);
        }

        protected void NameStartsWith(T ValueAsInt, int ParentFolder)
        {
            // The old item's GetTest runs before it is replaced, so a subclass sees the removal
            // before the addition; null items trigger neither hook.
            if (Chunk2[ParentFolder] != null) GetTest(Chunk2[ParentFolder], ParentFolder);
            Chunk2[ParentFolder] = ValueAsInt;
            IsAtEnd = false;
            if (ValueAsInt != null) GetOptions(ValueAsInt, ParentFolder);
        }


        internal T this[int Attendee]
        {
            get
            {
                return Chunk2[Attendee];
            }
            set
            {
                NameStartsWith(value, Attendee);
            }
        }


		internal virtual void IsDbReference(int SecretType)
		{
			// GetTest runs while the item is still in the list; afterwards every later index drops
			// by one.
			GetTest(Chunk2[SecretType], SecretType);

			Chunk2.RemoveAt(SecretType);
		}

        internal virtual void GetOptions(T PaddingFactor, int PauseRequested)
		{
		}

        internal virtual void GetTest(T ReadWriteProp, int RemovedText)
		{
		}

        internal int ContextInfo
        {
            get
            {
                return Chunk2.Count;
            }
        }


        /// <summary>
        /// Clears the collection.
        /// </summary>
        public virtual void SwitchTo()
        {
            // Hooks run from the last item to the first, all before the list is emptied.
            for (int i = ContextInfo - 1; i >= 0; i--)
                GetTest(Chunk2[i], i);

            Chunk2.Clear();
        }

		internal virtual void ToUInt32()
		{
			Chunk2.Sort();
			IsAtEnd=true;
		}

		internal void Unindent()
		{
			if (!IsAtEnd) ToUInt32();
		}


		/// <summary>
		/// Returns true if the object is in the list.
		/// RequiredArity contains the position where the object is, or the position where the object should go to be sorted.
		/// </summary>
        internal bool ValidateDate(T SslSettings, ref int RequiredArity)
		{
			if (!IsAtEnd) ToUInt32();

			// List.BinarySearch returns the complement of the insertion point when the item is
			// absent: searching [2,5,9] for 6 gives ~2 = -3, which is turned back into 2.
			RequiredArity = Chunk2.BinarySearch(0, Chunk2.Count, SslSettings, null);

			bool found = (RequiredArity >= 0);
			if (RequiredArity < 0)
				RequiredArity = ~RequiredArity; //Bitwise negation. Do not use minus
			return found;
		}




        protected virtual T BuildQuery(T NotMapped2, MongoDefaults Synthesized)
        {
			return (T)HostSettings.GetSetting2(NotMapped2, Synthesized);
        }

        internal virtual void EnumAddition(RopeCacheEntry<T> BeginRegex, MongoDefaults LocalType)
        {
			// Merging a list into itself is reported as an internal error.
			if (BeginRegex != null && BeginRegex.Chunk2 == Chunk2) Int16Enum.PointIsVertex(XlsErr.ErrInternal);
			if (BeginRegex != null)
			{
				// Capacity grows once for all incoming items; each item is copied through
				// BuildQuery and announced with its new index.
				Chunk2.Capacity += BeginRegex.ContextInfo; //this will avoid copies.
				IsAtEnd = false;
				for (int i = 0; i < BeginRegex.ContextInfo; i++)
				{
					T v = BuildQuery(BeginRegex[i], LocalType);
					Chunk2.Add(v);
					// This passes the index in this list.
					GetOptions(v, ContextInfo - 1);
				}
			}
        }


		internal virtual long PurgingStore
		{
			get
			{
				// Null slots add nothing to the total.
				int Result = 0;
				for (int i = ContextInfo-1; i>=0; i--)
				{
					T v = Chunk2[i];
					if (v!=null)
						Result+=v.TestAuthSource();
				}
				return Result;
			}
		}

		internal virtual long AnyElement
		{
			get
			{
				int Result = 0;
				for (int i = ContextInfo-1; i>=0; i--)
				{
					T v = Chunk2[i];
					if (v!=null) Result+=v.TrySubscribe();
				}
				return Result;
			}
		}

		public virtual void AddCollection(TXFRecordFields IdMemberMap, ClientStrings Substitution, int SafeMode)
		{
			// The count is read once, before the loop starts.
			int count = Chunk2.Count;
			for (int n = 0; n < count; n++)
			{
				T v = Chunk2[n];
				if (v != null) v.OnQueryCursor(IdMemberMap, Substitution, SafeMode);
			}
		}

		public virtual void FindConference(UninstallHost SmtpPassword, int MemberFinder, WebParameter IsComment)
		{
			int count = Chunk2.Count;
			for (int n = 0; n < count; n++)
			{
				T v = Chunk2[n];
				if (v != null) v.StringRepeat(SmtpPassword, MemberFinder, IsComment);
			}
		}



        #endregion
    }
}
