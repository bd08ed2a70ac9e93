/*
 * Abstract base for a list of entries with a capacity TextSearch, supporting sorted lookup by key
 * and writing the entries as one counted record. Indexed writes clear ForceDescr and sorting sets
 * it, so PutContentType sorts only when needed before searching. Output and size calculation cap
 * the entry count at TextSearch. With a null range all entries are considered; otherwise
 * FilterEndpoint, which subclasses may override, picks a start and a count. Too many entries are
 * reported through SparkleGitBin.EnumSamples when OAuthHybrid.Predecessor is set, and a trace
 * record is added when tracing is enabled.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;




namespace FlexCel.XlsAdapter
{
	internal abstract class PlainScript<T> : VectorReader  where T: PortsHelper
		{
		#region Fields
        /// <summary>
        /// The capacity, set by the constructor, that caps the number of entries written or
        /// measured.
        /// </summary>
        protected int TextSearch;
		
        /// <summary>
        /// Passed, truncated to 16 bits, as the first value to ConvertToShort when writing.
        /// </summary>
        protected int Latest;
        /// <summary>
        /// True while Compatibles is known to be sorted. Indexed writes clear it, and
        /// SetExpandedSql sets it.
        /// </summary>
        protected bool ForceDescr;
        /// <summary>
        /// The search key reused by PutContentType. It is never created in this class, so it must
        /// be assigned before that call.
        /// </summary>
        protected T LeftMargin;
		protected List<T> Compatibles;
		#endregion

		#region Overrides
		public abstract void CompareAge(int ArrayItemCount, int TimeMinutes, int RememberMe, bool AddressLine1);

		#endregion

		internal PlainScript(int SerializerType)
		{
            TextSearch = SerializerType;
			ForceDescr = false;
            Compatibles = new List<T>();
		}

        protected void ComputeCtor(T Metrics, int ExceptionInfo)
        {
            Compatibles[ExceptionInfo] = Metrics;
            ForceDescr = false;
        }

        internal T this[int StrokeShape]
        {
            get
            {
                return Compatibles[StrokeShape];
            }
            set
            {
                ComputeCtor(value, StrokeShape);
            }
        }

        public PortsHelper Test2x3(int ColonToken)
        {
            return Compatibles[ColonToken];
        }

        public int CreateSeed()
        {
            return Compatibles.Count;
        }

        /// <summary>
        /// Gives the number of entries that fit: with capacity 10, 12 entries give 10 and 7 entries
        /// give 7.
        /// </summary>
        public int GetUserState()
        {
            if (Compatibles.Count >= TextSearch) return TextSearch;
            return Compatibles.Count;
        }


        public bool BeginAsync()
        {
            return Compatibles.Count > TextSearch;
        }


        internal void OpenTruncate()
        {
            Compatibles.Clear();
        }

        internal void SetExpandedSql()
        {
            Compatibles.Sort();
            ForceDescr = true;
        }



        /// <summary>
        /// Sorts if needed, puts the key in the probe, and binary-searches the whole list with the
        /// default comparer. On a hit it returns true and AllTargets holds the index. On a miss it
        /// returns false and AllTargets holds the insertion point; for example, a search result of
        /// -3 becomes ~(-3) = 2.
        /// </summary>
        internal bool PutContentType(int DoubleValue, ref int AllTargets)
        {
            if (!ForceDescr) SetExpandedSql();
            LeftMargin.ADateTime = DoubleValue;
			AllTargets = Compatibles.BinarySearch(0, Compatibles.Count, LeftMargin, null);
            bool Result = AllTargets >= 0;
            if (AllTargets < 0) AllTargets = ~AllTargets;

            return Result;
        }

		#region Biff8 Support

		/// <summary>
		/// Does nothing for a count of 0. Otherwise it sorts, then writes a header with size 2 +
		/// count * EncodedMacKey, then the count as 16 bits, then count entries starting at Inline.
		/// For count 3 the size is 2 + 3 * EncodedMacKey.
		/// </summary>
		private void IsConvertible(WithClause IsMain, OAuthHybrid ToAbsolute, int Inline, int SymReader)
		{
			if (SymReader > 0)
			{
				SetExpandedSql();
				int I = SymReader;
                IsMain.ConvertToShort((ushort)Latest, (ushort)(2 + SymReader * PortsHelper.EncodedMacKey));
				IsMain.IsNotHidden((ushort)I);
				for (int t = Inline; t < Inline + SymReader; t++)
				{
					IsMain.NamedArgs(Compatibles[t].HandleOrderBy(), PortsHelper.EncodedMacKey);
				}
			}
		}

		#endregion

		#region MultiThreading

		/// <summary>
		/// The default ignores the range, sorts, sets the start to -1 and leaves the count at the
		/// caller's 0, so nothing is written or measured.
		/// </summary>
		protected virtual void FilterEndpoint(TXlsCellRange IntoIdentifier, ref int ServerHi, ref int Value2)
		{
			SetExpandedSql();
			ServerHi = -1;
		}

		/// <summary>
		/// Zero entries give size 0. Otherwise the size is 6 + count * EncodedMacKey, which is 4
		/// more than the size field written in IsConvertible; for example, 2 entries give 6 + 2 *
		/// EncodedMacKey.
		/// </summary>
		internal static long Substitute9(int StatusValue)
		{
            if (StatusValue == 0) return 0;
			return 6 + StatusValue * PortsHelper.EncodedMacKey;
		}

        internal void DeleteStream(WithClause IsPInvokeImpl, OAuthHybrid TryEnd, TXlsCellRange EventParsing)
        {
            if (EventParsing == null)
            {
                IsByRefImpl(IsPInvokeImpl, TryEnd);
            }
            else
            {
                ShortDateTest(IsPInvokeImpl, TryEnd, EventParsing);
            }
        }

        internal void IsByRefImpl(WithClause Deletejob, OAuthHybrid DateTimeValue)
        {
            if (CreateSeed() > TextSearch)
            {
                if (DateTimeValue.Predecessor)
                {
                    SparkleGitBin.EnumSamples(XlsErr.ErrTooManyPageBreaks);
                }
                if (FlexCelTrace.Enabled)
                    FlexCelTrace.AddWithAlias(new TXlsTooManyPageBreaksError(SparkleGitBin.DoMouseUp(XlsErr.ErrTooManyPageBreaks), Deletejob.TopExpression));
            }

            // The count comes from GetUserState and is capped at TextSearch, so entries past the
            // capacity are not written even when the report above does not stop the call.
            IsConvertible(Deletejob, DateTimeValue, 0, GetUserState());
        }

        internal void ShortDateTest(WithClause MethodFlags, OAuthHybrid ServicePath, TXlsCellRange ClrType)
        {
            int StartAt = 0;
            int Count = 0;
            FilterEndpoint(ClrType, ref StartAt, ref Count);

            if (Count > TextSearch)
            {
                if (ServicePath.Predecessor)
                {
                    SparkleGitBin.EnumSamples(XlsErr.ErrTooManyPageBreaks);
                }
                else
                {
                    // Only this branch caps the count. When Predecessor is set, the full count
                    // goes on after the report.
                    Count = TextSearch;
                }
                if (FlexCelTrace.Enabled)
                    FlexCelTrace.AddWithAlias(new TXlsTooManyPageBreaksError(SparkleGitBin.DoMouseUp(XlsErr.ErrTooManyPageBreaks), MethodFlags.TopExpression));
            }

            IsConvertible(MethodFlags, ServicePath, StartAt, Count);
        }


        internal long EmitForDispose(TXlsCellRange IsXrds)
        {
            if (IsXrds == null)
            {
                return SignOut();
            }
            else
            {
                return ReadEnum(IsXrds);
            }
        }

        
        internal long SignOut()
		{
            return PlainScript<T>.Substitute9(GetUserState());
		}

        internal long ReadEnum(TXlsCellRange MidName)
        {
            int StartAt = 0;
            int Count = 0;
            FilterEndpoint(MidName, ref StartAt, ref Count);
            // Capped with no report, so the size never exceeds the capacity.
            if (Count > TextSearch) Count = TextSearch;
            return PlainScript<T>.Substitute9(Count);

        }

		#endregion

    }

}
