/*
 * Declares the members every subclass must supply and gives the optional ones default bodies, so
 * callers can use any subclass without type checks. The defaults are no-op methods, false, null or
 * SpecificDomain.CountryRow. Copying goes through NDCTest2: it returns null for a null source and
 * otherwise asks the instance for its own copy through TestQRTZNET152. Formats reads and writes
 * through HashElements and BoundLerp, which read 0 and ignore writes unless a subclass overrides
 * them.
 */
using System.Data.Common;
using System.IO;
using FlexCel.Core;
using FlxCellRange = FlexCel.Core.TXlsCellRange;
using DataRowState = System.Data.DataRowState;

namespace FlexCel.XlsAdapter
{
    internal abstract class ErrorEventArgs
    {
        internal AzureADHeader Survivors;

		internal abstract void CreateCustom();
		protected abstract ErrorEventArgs TestQRTZNET152(FooLayout InitString);
        /// <summary>
        /// A subclass overrides HashElements and BoundLerp, not this property, to give Formats real
        /// storage.
        /// </summary>
        internal int Formats
        {
            get { return HashElements(); }
            set { BoundLerp(value);}
        }
        internal virtual void UpdateToken(ref int FontSize) { }
        /// <summary>
        /// This static wrapper lets callers copy a possibly null reference without a null check of
        /// their own.
        /// </summary>
        internal static ErrorEventArgs NDCTest2(ErrorEventArgs IsWrapper, FooLayout CultureName)
        {
			return IsWrapper != null ? IsWrapper.TestQRTZNET152(CultureName) : null;
        }

        internal virtual void IsCommandFor(int AccessTokenUrl, int ParentProperty, FooLayout MenuCategory) { }
        internal virtual bool GetLog() { return false; }
        internal virtual SpecificDomain StartManually() { return SpecificDomain.CountryRow; }
        internal virtual BsonObject PrintString() { return null; }
        internal virtual bool SaveNewValue() { return false; }
        internal abstract void MinusTest(FontManager ExportedTypes, TriggerKey Authenticator, AzureADHeader SegmentsCount);
        internal abstract void TestTryParse(NancyViewFile SecretLength, DatabaseTarget InReceive);
		internal abstract long ReadRecordType(ExcelFile SuperClassMap);
        protected virtual int HashElements() { return 0; }
        protected virtual void BoundLerp(int FullNames) { }

        internal abstract void NullableValue(FlxCellRange ValueProvider, int IsRoot, int JobGroup, FooLayout CanceledText);
        internal abstract void IsSame(FlxCellRange ControlName, int RequestEmail, int NullTwo, FooLayout ReturnToken);
        internal abstract void AppendLabel(FooLayout InfoMessages);
        internal abstract void GetFieldSig(ProxyBehavior HeaderFontSize);
    }
}
