/*
 * Holds a list of fixed-size entries with a cap on how many may be written, sorts it when needed
 * and writes it out as one record. Size queries (SetupFixture) and writes (DeleteObject) split the
 * same way: a null range means the whole list, otherwise the overridable GetWatermark picks the
 * span. An indexed set clears the sorted flag and Authorize sets it again, so a search after such
 * a set re-sorts first. Going over the cap is reported through Shortie.GetSearchPath when
 * MarginSize is set, and through the trace when tracing is enabled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal abstract class EventReader<T> : EnumHelper where T : InvalidFilter2
    {
        #region Variables
        /// <summary>
        /// PluginPostfix is the cap on written entries. ExternalHttp is the first value passed to
        /// AddEntryMethod. AddressOf is a reusable probe for binary search. MyVidoop is true while
        /// the list is known to be sorted.
        /// </summary>
        protected int PluginPostfix;
        protected int ExternalHttp;
        protected T AddressOf;
        protected List<T> SzExeFile;
        protected bool MyVidoop = false;
        #endregion

        public abstract void AsFailed(int IssueMarker, int ModuleName, int BlogDate, bool IsIterator);

        #region ctor
        internal EventReader(int IsForwardRef)
        {
            PluginPostfix = IsForwardRef;
            SzExeFile = new List<T>();
        }
        #endregion

        #region Properties
        internal T this[int IsEverAssigned]
		{
			get { return SzExeFile[IsEverAssigned]; }
			set { ForMessage(value, IsEverAssigned); }
		}

		public int UrlEncode() 
		{
			return SzExeFile.Count;
		}

		
		#endregion

		#region Methods

        protected void ForMessage(T KeepRule, int Jobdatamap)
        {
            SzExeFile[Jobdatamap] = KeepRule;
            MyVidoop = false; //needs to be sorted, or nobody will find it.
        }

        public InvalidFilter2 RemoveChain(int ErrorSubcode)
		{
            return SzExeFile[ErrorSubcode];
		}
		
		/// <summary>
		/// Returns the number of Pagebreak that are allowed before the noLimitOnMaxBreaks setting is ignored. 
		/// </summary>
		public int NarrowTo()
		{
			// With 5 entries and a cap of 3 this returns 3; with 2 entries it returns 2.
			return this.SzExeFile.Count >= PluginPostfix? PluginPostfix: this.SzExeFile.Count;
		}

		public bool ClearDirtyFlag()
		{
			// True only when the count strictly exceeds the cap, so exactly PluginPostfix entries
			// is not too many.
			return this.SzExeFile.Count > PluginPostfix;
		}

		internal void MatchValue()
		{
			SzExeFile.Clear();
		}

		internal void Authorize()
		{
			// List.Sort uses the default comparer of T.
			SzExeFile.Sort();
			MyVidoop = true;
		}

        /// <summary>
        /// Looks up an entry by key. The list is sorted first if needed, the shared probe gets the
        /// key, and BinarySearch finds it. The method returns whether the entry exists. OnceProp
        /// gets its index, or the index where it would be inserted, decoded from the bitwise
        /// complement BinarySearch returns: -3 becomes 2. AddressOf must already be assigned.
        /// </summary>
        internal bool Intercept(int SnapshotAge, ref int OnceProp)
        {
            if (!MyVidoop) this.Authorize();
            this.AddressOf.ReadPreference = SnapshotAge;
            OnceProp = SzExeFile.BinarySearch(0, SzExeFile.Count, this.AddressOf, null);
            bool Result = OnceProp >= 0;
            if (OnceProp < 0) OnceProp = ~OnceProp;

            return Result;
        }

        /// <summary>
        /// Writes Surface entries starting at index CastType. AddEntryMethod receives ExternalHttp
        /// and the length 2 + Surface*Indices, then a 16-bit count follows, then Indices bytes from
        /// each entry. Nothing is written for a count of 0, and the list is sorted first so entries
        /// go out in order.
        /// </summary>
        private void DemandAdmin(GetResult BuiltinType, ReadProcessor FunctionToken, int CastType, int Surface)
        {
            if (Surface > 0)
            {
                Authorize();
                int  num = Surface;
                BuiltinType.AddEntryMethod((ushort)ExternalHttp, (ushort)(2 + Surface * InvalidFilter2.Indices));
                BuiltinType.GetBlendOps((ushort)num);

                for (int i = CastType; i < CastType + Surface; i++)
                {
                    BuiltinType.GetPrimaryKeys(SzExeFile[i].TryResolve(), InvalidFilter2.Indices);
                }
            }
        }


        /// <summary>
        /// The base version sorts and sets first to -1, leaving the count at the caller's 0. So
        /// with a range and no override, nothing is written and the size is 0.
        /// </summary>
        protected virtual void GetWatermark(TXlsCellRange DoubleNull, ref int DetailTable, ref int HoistedReturn)
        {
            Authorize();

            DetailTable = -1;
        }


        /// <summary>
        /// Size in bytes of the written record. Zero entries write nothing and take 0; otherwise
        /// the size is 6 + n*Indices, which is 4 more than the length DemandAdmin passes to
        /// AddEntryMethod.
        /// </summary>
        internal static long ListQueuesImpl(int FaultedMessage)
        {
            if (FaultedMessage == 0)
            {
                return 0;
            }
            return 6 + FaultedMessage * InvalidFilter2.Indices;
        }

        internal void DeleteObject(GetResult AffectedEntity, ReadProcessor SecretKey, TXlsCellRange String3)
        {
            if (String3 == null)
            {
                CloseOver(AffectedEntity, SecretKey);
            }
            else
            {
                CloneIfShared(AffectedEntity, SecretKey, String3);
            }
        }

        /// <summary>
        /// Writes the whole list, cut down to the first NarrowTo() entries when it is over the cap.
        /// </summary>
        internal void CloseOver(GetResult Updated, ReadProcessor TimeExecution)
		{
			if (UrlEncode() > PluginPostfix)
			{
                if (TimeExecution.MarginSize)
                {
                    Shortie.GetSearchPath(XlsErr.ErrTooManyPageBreaks);
                }

                if (FlexCelTrace.Enabled)
                {

                    FlexCelTrace.TextInput(new TXlsTooManyPageBreaksError(Shortie.NormalMode1(XlsErr.ErrTooManyPageBreaks), Updated.HasPInvokeInfo));
                }
			}
			
			DemandAdmin(Updated, TimeExecution, 0, NarrowTo());
		}

        /// <summary>
        /// Writes the span chosen by GetWatermark, where first is the starting index and last is
        /// used as the entry count. Over the cap with MarginSize set, the count goes to the error
        /// helper; otherwise the count is clamped to the cap.
        /// </summary>
        internal void CloneIfShared(GetResult IsObsolete, ReadProcessor Stylesheet, TXlsCellRange HasChildren)
		{
			int first = 0; int last = 0;
			GetWatermark(HasChildren, ref first, ref last);
            bool tooMany = last > PluginPostfix;
			if (tooMany)
			{
                if (Stylesheet.MarginSize)
                {
                    Shortie.GetSearchPath(XlsErr.ErrTooManyPageBreaks);
                }
                else
                {
                    last = PluginPostfix;
                }
			}

            if (tooMany)
            {
                if (FlexCelTrace.Enabled)
                {
                    FlexCelTrace.TextInput(new TXlsTooManyPageBreaksError(Shortie.NormalMode1(XlsErr.ErrTooManyPageBreaks), IsObsolete.HasPInvokeInfo));
                }
            }

			DemandAdmin(IsObsolete, Stylesheet, first, last);

		}

		internal long SetupFixture(TXlsCellRange Compilation)
		{
			if (Compilation == null)
			{
				return TestWriteByte();
			}
			return GetConstructor(Compilation);
		}

		internal long TestWriteByte()
		{
			return ListQueuesImpl(this.NarrowTo());
		}

        internal long GetConstructor(TXlsCellRange IntoKeyword)
		{
			int first = 0; int last = 0;
			GetWatermark(IntoKeyword, ref first, ref last);
			// Clamps silently to the cap, so the size reported for a range never covers more than
			// PluginPostfix entries.
			if (last > PluginPostfix) last = PluginPostfix;
			return ListQueuesImpl(last);
		}

		#endregion
	}
}
