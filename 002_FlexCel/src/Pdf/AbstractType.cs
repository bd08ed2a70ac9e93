#if(FRAMEWORK30 || COMPACTFRAMEWORK || WINDOWS_UWP)
#else
using FlexCel.Core;
#endif


namespace FlexCel.Pdf
{
	internal struct AbstractType
	{
		public string[] RPUriSsl;
		public int SqlQuery;

		public AbstractType(string[] IsInMemory, int SuperProp)
		{
			RPUriSsl = IsInMemory;
			SqlQuery = SuperProp;
		}

		internal static FlexCel.Core.TUIFontStyle AddMarshalInfo(int DeliveryDate)
		{
			FlexCel.Core.TUIFontStyle resFontSyle = FlexCel.Core.TUIFontStyle.Regular;
			if ((DeliveryDate & 0x40000) != 0) resFontSyle |= FlexCel.Core.TUIFontStyle.Bold; //ForceBold
			if ((DeliveryDate & 0x40) != 0) resFontSyle |= FlexCel.Core.TUIFontStyle.Italic; //Italic
			return resFontSyle;
		}
	}
}
