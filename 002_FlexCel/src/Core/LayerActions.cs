/*
 * Supplies result storage and single-column extraction for array evaluation. OpenText allocates
 * the output. TestTwoDoubles and LoadImage each copy one chosen column, from a cell reference or
 * from an in-memory array, into column Hidden or NestedStruct of that output.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class LayerActions : TEvalState
	{
		/// <summary>
		/// Creates a <see cref="LayerActions"/>.
		/// </summary>
		internal LayerActions(int NullTwo, OAuthProvider BirthDateRaw, TrampolineSym ForeignKeysSql)
			:
			base(NullTwo, BirthDateRaw, ForeignKeysSql)
		{
		}

		protected override object[,] OpenText(int XmlEncode, int MinVersion, int SenderName)
		{
			return new object[XmlEncode, SenderName];
		}

		protected override TFlxFormulaErrorValue TestTwoDoubles(int Hidden, int CausedBy, object[,] WhenExpression, DoubleOps Param1, CodeTimer HttpOnly, TEvalState Boolean2, TCellRef WriterList, TCellRef MessageFactory)
		{
			// A positive index counts columns from the left edge and a negative one from the
			// right; zero, or a magnitude wider than the reference, gives ErrValue. For columns
			// 3..7, index 2 picks column 4 and -1 picks column 7.
			if (CausedBy == 0 || Math.Abs(CausedBy) > (MessageFactory.Forwarders - WriterList.Forwarders + 1))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			int column = CausedBy > 0 ? WriterList.Forwarders + CausedBy - 1 : MessageFactory.Forwarders + CausedBy + 1;

			for (int row = 0; row < MessageFactory.Connection - WriterList.Connection + 1; row++)
			{
				WhenExpression[row, Hidden] = WriterList.UseProperties.Adjust(WriterList.Current, WriterList.Connection + row, column, -1, Boolean2, HttpOnly);
			}
			// (TFlxFormulaErrorValue)255 is the value that callers in this code compare against to
			// mean no error.
			return (TFlxFormulaErrorValue)255;
		}

		protected override TFlxFormulaErrorValue LoadImage(int NestedStruct, int UnixEpoch, object[,] AbsoluteUrl, object[,] SpaRoom8)
		{
			if (UnixEpoch == 0 || Math.Abs(UnixEpoch) > SpaRoom8.GetLength(1))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			// For an array 4 columns wide, index 1 maps to 0 and -1 maps to 3.
			int column = UnixEpoch > 0 ? UnixEpoch - 1 : SpaRoom8.GetLength(1) + UnixEpoch;

			for (int i = 0; i < SpaRoom8.GetLength(0); i++)
			{
				AbsoluteUrl[i, NestedStruct] = SpaRoom8[i, column];
			}

			return (TFlxFormulaErrorValue)255;
		}
	}
}
