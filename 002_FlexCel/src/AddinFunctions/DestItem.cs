using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal struct DestItem
	{
		internal int GlobalMembers;
		internal int BlockElement;
		internal int ColorDodgeOp;

		internal DestItem(int ReadEncoding, int FullNames, int Calendarname)
		{
			GlobalMembers = ReadEncoding;
			BlockElement = FullNames;
			ColorDodgeOp = Calendarname;
		}

		internal DestItem(DateTime ByteCount)
		{
			GlobalMembers = ByteCount.Year;
			BlockElement = ByteCount.Month;
			ColorDodgeOp = ByteCount.Day;
		}

		public static implicit operator DateTime(DestItem ServiceName)
		{
			return new DateTime(ServiceName.GlobalMembers, ServiceName.BlockElement, ServiceName.ColorDodgeOp);
		}

		public static implicit operator DestItem(DateTime ByteCount)
		{
			return new DestItem(ByteCount.Year, ByteCount.Month, ByteCount.Day);
		}

		/// <summary>
		/// Excel uses American –PSA- 30/360 convention. See https://msdn.microsoft.com/en-us/library/ms201686.aspx for more info on different conventions.
		/// </summary>
		/// <remarks>This routine will work for most applications, but it does not use the EOM rule.
		/// I could not find a use for it.</remarks>
		public double TestUtcNow(DestItem RBracketToken)
		{
			// Example: 2021-03-15 minus 2020-01-10 gives 1*360 + 2*30 + 5 = 425 days.
			return (GlobalMembers - RBracketToken.GlobalMembers) * 360 + (BlockElement - RBracketToken.BlockElement) * 30
				+ (ColorDodgeOp - RBracketToken.ColorDodgeOp);
		}
	}
}
