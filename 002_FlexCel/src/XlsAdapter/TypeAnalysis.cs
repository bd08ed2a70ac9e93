/*
 * Abstract base whose derived types must supply the abstract members. It offers virtual hooks that
 * do nothing unless overridden, and a helper that copies byte arrays.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class TypeAnalysis
	{
        #region Guids
        internal abstract void TrickyCast6(CsrfToken WrittenEvents, NameContainer NumberOfErrors, int ExternalHttpIp);

        internal abstract int InitCompleted();
        internal abstract TypeAnalysis TestQueryNin();
        #endregion

        #region IEnvelope properties
		public abstract SourceItem IsPolymorphic { get; }
        #endregion

        #region Methods
        internal abstract bool TestNames();
        #endregion

        #region Static Methods
        /// <summary>
        /// Returns a new array with the same bytes, so later writes to either array leave the other
        /// alone; null gives null.
        /// </summary>
        internal static byte[] DelayAction(byte[] Decimal2)
        {
            if (Decimal2 == null) return null;
            byte[] CONVERSION_COMMA_AS_DECIMAL_DOT = new byte[Decimal2.Length];
			Array.Copy(Decimal2, 0, CONVERSION_COMMA_AS_DECIMAL_DOT, 0, Decimal2.Length);

            return CONVERSION_COMMA_AS_DECIMAL_DOT;
        }
        #endregion

        #region Fut

        /// <summary>
        /// Hooks with empty bodies: derived classes override only those they need, and the rest are
        /// no-ops.
        /// </summary>
        internal virtual void ColumnInt(int TimeoutDefault, int CurrentExtents, StreamMetadata FileSummaries)
        {
        }

        internal virtual void BeginOpenWrite(TXlsCellRange ExitFlag, int Subtract, int AsBsonMaxKey, StreamMetadata AccelGroup) 
        {
        }

        internal virtual void IsSatisfied(TXlsCellRange RangeValidator, int XrdsAutoAnswer, int ILRange, StreamMetadata Successor)
        {
        }

        internal virtual void EnableTimer(StreamMetadata PauseRequested)
        {
        }

        internal virtual void AddGotoOrigin(SubDest2 ResponseText)
        {
        }
        #endregion
    }
}
