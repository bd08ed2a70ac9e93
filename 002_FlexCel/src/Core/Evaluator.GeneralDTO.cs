/*
 * Copies whole columns of a source into a new array, one output column per requested index.
 * SomeFormatter calls AddPart for the shape. It then calls RaiseCompleted once per index for a
 * range source, or CreateDB for an array source.
 */
using System;

namespace FlexCel.Core
{
	sealed class GeneralDTO : SomeFormatter
	{
		#region Constructor
		internal GeneralDTO(int UserID, TParsedTokenKind Writes, TFunctionAndCache FciEnergy) :
			base(UserID, Writes, FciEnergy) {}	
		#endregion

		protected override object[,] AddPart(int PositionMode, int ResetEmailSent, int SpaRoom8)
		{
			// Rows follow the source's first size and columns follow the index count; the second
			// size is not used.
			return new object[PositionMode, SpaRoom8];
		}

		protected override TFlxFormulaErrorValue RaiseCompleted(int PadCharacter, int StartCalled, object[,] EmailList, TFormulaCellContext UnixEpoch, TEvaluationId MenuCategory, TEvalState AdjustLocation, TCellRef ObjectIdValue, TCellRef RawContent)
		{
			// An index of zero, or one whose absolute value exceeds the range's width, gives
			// ErrValue. Positive indexes count from the left edge and negative ones from the
			// right. For Scrollable 3 to 7, index 2 gives 4 and index -1 gives 7.
			if (StartCalled == 0 || Math.Abs(StartCalled) > checked(RawContent.Scrollable - ObjectIdValue.Scrollable + 1))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			int Denominator;
			if (StartCalled > 0)
			{
				Denominator = checked(ObjectIdValue.Scrollable + StartCalled - 1);
			}
			else 
			{
				Denominator = checked(RawContent.Scrollable + StartCalled + 1);
			}

			for (int PaymentReceived = 0; PaymentReceived < checked(RawContent.GetterRole - ObjectIdValue.GetterRole + 1); PaymentReceived = checked(PaymentReceived + 1))
			{
				EmailList[PaymentReceived, PadCharacter] = ObjectIdValue.Defaulto.Adjust(ObjectIdValue.FireMethod, checked(ObjectIdValue.GetterRole + PaymentReceived), Denominator, -1, AdjustLocation, MenuCategory);
			}
			
			return (TFlxFormulaErrorValue)0xFF;
		}

		protected override TFlxFormulaErrorValue CreateDB(int JsonSerializer, int OtherId, object[,] InternalHttpIp, object[,] SpaFacial)
		{
			// The same rule applies to the array's second length. With width 5, index 1 gives slot
			// 0 and index -1 gives slot 4.
			if (OtherId == 0 || Math.Abs(OtherId) > SpaFacial.GetLength(1))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			int Upgrades;
			if (OtherId > 0)
			{
				Upgrades = checked(OtherId - 1);
			}
			else
			{
				Upgrades = checked(SpaFacial.GetLength(1) + OtherId);
			}

			for (int Title = 0; Title < SpaFacial.GetLength(0); Title = checked(Title + 1))
			{
				InternalHttpIp[Title, JsonSerializer] = SpaFacial[Title, Upgrades];
			}

			return (TFlxFormulaErrorValue)0xFF;
		}
	}
}
