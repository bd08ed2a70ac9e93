using FlexCel.Core;

#if FRAMEWORK30
#endif
namespace FlexCel.XlsAdapter
{
	internal class AwaitStatement
	{
		#region Variables
		internal int XsrfCookieName = - 1;
		internal LeafBitfield CommonStates;
		internal LeafBitfield CallFilters;
		internal ThreadScope JtMiter = null;
		#endregion

		#region Constructors

		public AwaitStatement()
		{
			CommonStates = new LeafBitfield();
			CallFilters = new LeafBitfield();
		}
		#endregion

		#region Functions
		internal AwaitStatement LoadFromString(MvxImageCache Bodies)
		{
			AwaitStatement a = (AwaitStatement)MemberwiseClone();
			a.CommonStates = new LeafBitfield();
			a.CommonStates.TypeToString(CommonStates, Bodies);
			a.CallFilters = new LeafBitfield();
			a.CallFilters.TypeToString(CallFilters, Bodies);
			a.JtMiter = ThreadScope.EditHsl(JtMiter);
			return a;
		}

		internal void TestBadInsert(PlainStylizer RichStatus, ProdTypeB WriterSettings)
		{
			if (XsrfCookieName > 0) SignInStrings.AddAlias(RichStatus, XsrfCookieName);
			CommonStates.GetBitmap(RichStatus, WriterSettings, 0);
			CallFilters.GetBitmap(RichStatus, WriterSettings, 0);
			return;
		}

		internal int IsUpperCase()
		{
			return (XsrfCookieName > 0 ? ExistingArrays.SessionCulture() : 0) + (int)CommonStates.AddedItems + (int)CallFilters.AddedItems;
		}
		#endregion
	}
}
