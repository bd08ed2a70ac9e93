/*
 * Counts sheets. With no argument it returns the workbook's sheet count. A single reference gives
 * 1, and a two-part reference within one file gives the number of sheets it spans. Anything else
 * gives ErrName.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class MvxDebugTrace : CSDemo
	{
		internal MvxDebugTrace(int HasThis, OAuthProvider AllDayLower, TrampolineSym NameList) : base(HasThis, AllDayLower, NameList)
 		{	
 		}
 		
		internal override object TryGetType(ChangePassword MessageType, DoubleOps SerializedType, MisfireHandler TextWrapping, TEvalState DumbName, CodeTimer HasBeenFlushed)
		{
			if (OldParameter < 1) return SerializedType.SocketTimeout.SheetCount;

			var Output = MessageType.GetCredentials();
			var Noms = MessageType.AddUndefine(SerializedType, DumbName, HasBeenFlushed);

			// When the argument is not a reference, the state saved by GetCredentials is restored
			// through WriteLabelList and the argument is read again as a value. Text then gives
			// ErrValue, and anything else gives ErrNA.
			var Err = Noms as TFlxFormulaErrorValue?;
			if (Err != null)
			{
				if (Err != TFlxFormulaErrorValue.ErrNA) return Err; //no call reshow for labels, just return first error.

				MessageType.WriteLabelList(Output);
				Noms = MessageType.Reshow(SerializedType, DumbName, HasBeenFlushed);
				if (Noms is TRichString || Noms is string)
					return TFlxFormulaErrorValue.ErrValue;

				return TFlxFormulaErrorValue.ErrNA;

			}
			var p = Noms as TCellRef;
			if (p != null) return 1;

			var ps = Noms as TCellRef[]; 
			// Sheets 2 and 5 give 4, in either order.
			if (ps != null && ps.Length == 2 && ps[0].UseProperties == ps[1].UseProperties)
				return checked(Math.Abs(ps[0].Current - ps[1].Current) + 1);

			return TFlxFormulaErrorValue.ErrName;
		}
	}
}
