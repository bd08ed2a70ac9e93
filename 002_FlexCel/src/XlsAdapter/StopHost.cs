#if (WPF)
using FlexCel.Wpf;
#else
#endif
using FlexCel.Core;






namespace FlexCel.XlsAdapter
{
	internal abstract class StopHost : CallsiteInfo
	{
		internal abstract double CanInsert(out TCellType FavoriteCheese, out TFlxFormulaErrorValue NotLike);
		abstract internal void Logical4(MethodInput FindAppData, int Clients, MasterWithList Restore, ArrayWrapper UnderlyingType);

		internal StopHost()
		{
		}
		
		internal StopHost(byte[] IntegralSets)
		{
		}

		[return: Alias("TCellValue")]
		internal virtual object ToDecimal(TChartFontIndexRecord ArrayItemCount, ref ProductsModule AddressFamily)
		{
			return null;
		}
		internal override int InvokeCompiler()
		{
			return checked(base.InvokeCompiler() + 2);
		}
		
        internal virtual void JValueEquals(PlainStylizer PurgeStorage, ProdTypeB RoomId, int NamespaceURI, int InsertSQL, int IsDesktopWin32, int ImageLinks)
		{
		}
		
        internal virtual void ApplyBase(PlainStylizer HasNamed, int Rocket, ProdTypeB SortFly)
		{
		}
		
        internal virtual void HeaderCulture(PlainStylizer Property3, int DialogState, int MaxStackSize, ProdTypeB BirthdayDate)
		{
		}
		
		internal virtual int TryAddArity()
		{
			return WhenLoop();
		}
		internal virtual int TestTwoMaxKeys()
		{
			return WhenLoop();
		}
		internal virtual int GetChunkFor()
		{
			return WhenLoop();
		}
		
		internal void AddLinkHeaders(Customer Logging)
		{
		}
	}
}
