/*
 * Keeps a list of T items, capped at a limit set in the constructor, with a flag that says whether
 * the list is sorted. Storing through the indexer clears the flag, and GetXmlWrite sorts the list
 * and sets it, so LogUnformatted can binary-search with a probe item. TestMapInt32 and Unload
 * write at most the limit of items, from the whole list or from a subrange chosen by CreateEngine.
 * VerifyString and GetProfile compute the matching sizes with the same cap.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class LeafFriendCls<T>: HeadersCache where T: CFlagSym
	{
		#region Variables
		/// <summary>
		/// Maximum number of items that are written or counted; larger counts are cut to this
		/// value.
		/// </summary>
		protected int FnDo5;		
		protected int EnvPrefix;
		/// <summary>
		/// True only while Pinvoke is known to be sorted.
		/// </summary>
		protected bool RPRealmUriSsl;
		/// <summary>
		/// Probe item for LogUnformatted; it must be assigned before that method runs.
		/// </summary>
		protected T PlWithMeta;
        protected List<T> Pinvoke;

		#endregion

		#region Constructors
		internal LeafFriendCls(int CommandType)
		{
			FnDo5 = CommandType;
			RPRealmUriSsl = false;
            Pinvoke = new List<T>();
		}
		#endregion

		#region Methods
		protected void TestFalse(T SafePaths, int StoreColor)
		{
            Pinvoke[StoreColor] = SafePaths;
			RPRealmUriSsl = false;
		}

		
		#endregion

		#region Abstract Methods
		public abstract void SetBucketSize(int SchemaProvider, int Integer, int DefaultRadius, bool BackContent);
		#endregion

		#region Methods
		#region Public Read Only Properties
		internal T this[int RequestCount]
		{
			get 
			{
                return Pinvoke[RequestCount];
			}
			set
			{
				TestFalse(value, RequestCount);
			}
		}

		public CFlagSym SetIdMember(int InnerContent)
		{
            return Pinvoke[InnerContent];
		}

		public int Licensing()
		{
            return Pinvoke.Count;
		}

		public int RemoveFlag()
		{
            // Count capped at FnDo5; e.g. 30 items with a limit of 20 gives 20.
            return Pinvoke.Count < FnDo5 ? Pinvoke.Count : FnDo5;
		}

		public bool MessageTest()
		{
            return Pinvoke.Count > FnDo5;
		}

		#endregion

        internal void TestEditRed()
		{
            Pinvoke.Clear();
		}

		internal void GetXmlWrite()
		{
            Pinvoke.Sort();
			RPRealmUriSsl = true;
		}


        internal bool LogUnformatted(int IsVariadic, ref int FooValue)
        {
            // The list is sorted first because BinarySearch gives no meaningful answer on an
            // unsorted list.
            if (!RPRealmUriSsl) GetXmlWrite();
            PlWithMeta.NewPassword = IsVariadic;
            FooValue = Pinvoke.BinarySearch(0, Pinvoke.Count, PlWithMeta, null);

            bool Result = FooValue >= 0;
            // A negative result is the complement of the insertion point, so FooValue ends as
            // either the match index or the place where the key would go.
            if (FooValue < 0) FooValue = ~FooValue;

            return Result;
        }
        #endregion

        #region Private Methods
		private void IsRelativePath(VBDemo HasOverloads, TcpServiceType RawBytes, int FoundAsset, int ChildProperty)
		{
		

			if (ChildProperty > 0)
			{
				GetXmlWrite();
				int LongCount = ChildProperty;
				// The declared length is 2 for the count plus CanTransform bytes per item;
				// SafeCombine adds 4 to this same figure.
				HasOverloads.MatchMethod ((ushort)EnvPrefix , (ushort)(2 + ChildProperty * CFlagSym.CanTransform));
				HasOverloads.CheckSetupPage ((ushort)LongCount);
				for (int Cnt = FoundAsset; Cnt < FoundAsset + ChildProperty; Cnt++)
				{					
                    HasOverloads.ResolveAlias(Pinvoke[Cnt].Update(), CFlagSym.CanTransform);
				}
			}
		}

		protected virtual void CreateEngine(TXlsCellRange PrimalityTest, ref int InfoLink, ref int NewImageHeight)
		{
			//We call the sort here instead of creating the entity because
			//we dont know if the user is going to add more tabs after obtaining the information on the TabNames.				
			GetXmlWrite();
			// The start of -1 and the count left at 0 by the caller mean that, unless an override
			// sets them, Unload and GetProfile write and count nothing.
			InfoLink = -1;
		}
		#endregion

		#region Static Methods
		internal static long SafeCombine(int EndCount)
		{
			// An empty list takes no bytes; otherwise, e.g., 3 items give 6 + 3 * CanTransform.
			if (EndCount == 0) return 0;
			return 6 + EndCount * CFlagSym.CanTransform;
		}

        #endregion

        #region internal methods

        internal void EvenModTwoPow(VBDemo Combine, TcpServiceType HasInput, TXlsCellRange SourceVersion)
		{
			if (SourceVersion == null)
				TestMapInt32(Combine, HasInput);
			else
				Unload(Combine, HasInput, SourceVersion);
		}


        internal void TestMapInt32(VBDemo NoDefaultValue, TcpServiceType Yellow)
		{
			if (Licensing() > FnDo5)
			{
				// Overflow is reported through RemapMany when Heading is set and traced when
				// tracing is enabled; the write below is capped at FnDo5 by RemoveFlag.
				if (Yellow.Heading) TiltBehavior.RemapMany(XlsErr.ErrTooManyPageBreaks, new object[]{});
                if (FlexCelTrace.Enabled) FlexCelTrace.GetUnvisited(new TXlsTooManyPageBreaksError(TiltBehavior.IsAliasUsed(XlsErr.ErrTooManyPageBreaks, new object[]{}), NoDefaultValue.ILRanges));
			}

			IsRelativePath(NoDefaultValue, Yellow, 0, RemoveFlag());            
		}

		internal void Unload(VBDemo RecordCount, TcpServiceType ElseToken, TXlsCellRange UserFlags)
		{
			int SOF = 0;
			int Rows = 0;
			CreateEngine(UserFlags, ref SOF, ref Rows);

			if (Rows > FnDo5)
			{
				if (ElseToken.Heading) TiltBehavior.RemapMany(XlsErr.ErrTooManyPageBreaks, new object[]{});
				else Rows = FnDo5;

                if (FlexCelTrace.Enabled) FlexCelTrace.GetUnvisited(new TXlsTooManyPageBreaksError(TiltBehavior.IsAliasUsed(XlsErr.ErrTooManyPageBreaks, new object[]{}), RecordCount.ILRanges));
			}

			IsRelativePath(RecordCount, ElseToken, SOF, Rows);
		}

		internal long FindOneByIdAs(TXlsCellRange ShouldValidate)
		{
			if (ShouldValidate == null)
				return VerifyString();
			else
				return GetProfile(ShouldValidate);
		}

		internal long VerifyString()
		{
			return SafeCombine(RemoveFlag());
		}

		internal long GetProfile(TXlsCellRange OnExpression)
		{
			int SOF = 0;
			int Rows = 0;
			CreateEngine(OnExpression, ref SOF, ref Rows);

			if (Rows > FnDo5)
			{
				//Not much that we can do, do not save the extra.
				//We simply truncate the page.
				Rows = FnDo5;
			}

			return SafeCombine(Rows);
		}
        #endregion
    }
}
