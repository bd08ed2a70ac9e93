/*
 * Operand holding a fixed string. SetCulture gives 0, CreateLogEvent gives an empty string, and
 * ListAll returns the string. Equality and hashing go by the string, and TestBookmark copies it
 * without using the WithSym32 it is given.
 */
using System;

namespace FlexCel.Core
{
	internal class HelperResult: OptionalOrder
	{
		private readonly String FileExtension;

		internal HelperResult(String ThrowError)
		{
			FileExtension = ThrowError;
		}

        protected override double SetCulture(int WarningAssert, TDrawingRelativeRect RootElement, Guid ExternalHttpIp)
		{
			return 0;
		}

        internal override string CreateLogEvent()
        {
            return "";
        }

		internal override string ListAll()
		{
			return FileExtension;
		}

		public override bool Equals(object DefaultObject)
		{
			HelperResult c = DefaultObject as HelperResult;
			if (c == null) return false;

			if (!Equals(FileExtension, c.FileExtension)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return PaymentItem.TestAsDateTime(new object[] {FileExtension});
		}
		public override OptionalOrder TestBookmark(WithSym32 ConferenceCode)
		{
			return new HelperResult(FileExtension);
		}
	}
}
