/*
 * GotoDefault subclass constructed with MongoMinKey.SystemLogger. GetDockBar, also returned by
 * GoToFile1, builds a copy after CreateLayer handles the base state.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class SystemUsers: GotoDefault
	{
		
		internal OptionContext BrokerRaw;
		internal double? RootRole;
		internal double? CategoryMode;
		internal TLookupMatchMode TakeWhile;
	
		internal SystemUsers():base(MongoMinKey.SystemLogger)
		{
		}

		internal SystemUsers GetDockBar()
		{
			SystemUsers NewObj = new SystemUsers();
			CreateLayer(NewObj);
			// BrokerRaw and both nullable doubles are assigned directly, while TakeWhile is
			// duplicated through CreateType only when set.
			NewObj.BrokerRaw = BrokerRaw; 
			NewObj.RootRole = RootRole;
			NewObj.CategoryMode = CategoryMode;

			if (TakeWhile != null) NewObj.TakeWhile = TakeWhile.CreateType();

			return NewObj;
		}

		internal override GotoDefault GoToFile1()
		{
			return GetDockBar();
		}

        internal override OEM_ID BalanceLeftDel()
        {
            // Returns null unless both TakeWhile and its Noconstruct exist.
            if (TakeWhile == null) return null;
            if (TakeWhile.Noconstruct == null) return null;

            return TakeWhile.Noconstruct.NamespaceStack;
        }
	}
}
