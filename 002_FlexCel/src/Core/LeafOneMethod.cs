using System;

namespace FlexCel.Core
{
	#region UInt16
	/// <summary>
	/// Logical NOT of one argument. An array is negated cell by cell.
	/// </summary>
	internal sealed class LeafOneMethod: Asserts
	{
		internal LeafOneMethod(LoggerCacheKey HasLeading,  GtkExtensions HasClientConf):base(1, HasLeading, HasClientConf){}

		#region Methods
		internal override object ReadUInt16(CommandScript Windows10, LeafMethodList Windows11, DataReportBase Linux, PintaCore Mac, Manifest Js)
		{
			object[,] jobAttribute;
			object[,] scope;

			object Glass = Windows10.BoundedLength(Windows11, Mac, Js);
			if (Glass is TFlxFormulaErrorValue)
				return (TFlxFormulaErrorValue)Glass;
			

			if (IsTypeFunction.SetMode(Glass, out scope, out jobAttribute))
			{
				for (int Destination = 0; Destination < scope.GetLength(0); Destination++)
					for (int ClientName = 0; ClientName < scope.GetLength(1); ClientName++)
					{
						bool JmTm;
						// Cells that cannot be read as bool are left as DrawShadow set them.
						if (IsTypeFunction.DrawShadow(ref scope, ref jobAttribute, Destination, ClientName, out JmTm))
							scope[Destination, ClientName] = !JmTm;
					}

				return IsTypeFunction.SetMethodProps(scope);
			}

			bool SmartSearch;
			if (!IsTypeFunction.TypeLayout(Glass, out SmartSearch))
				return TFlxFormulaErrorValue.ErrValue;

			return !SmartSearch;
		}
		#endregion
	}
	#endregion

}
