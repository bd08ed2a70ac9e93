/*
 * Holds six integer offsets, each set once by the constructor; the markers' code adds DeclaredOnly
 * to row positions and GetConnection to column positions.
 */
using FlexCel.Core;
namespace FlexCel.Report
{
	internal class NotInQualifier
	{
		internal int DeclaredOnly; 
		internal int GetConnection;
		internal int ExactMatch; 
		internal int AccessTokens;
		internal int Steppers;
		internal int FromDate;

		internal NotInQualifier(int KeepFileOpen, int IsBsonSymbol, int DeleteLayer, int WriteCount, int CanSetText, int IDontWork)
		{
			DeclaredOnly = KeepFileOpen;
			GetConnection = IsBsonSymbol;
			ExactMatch = DeleteLayer ;
			AccessTokens= WriteCount;
			Steppers = CanSetText;
			FromDate = IDontWork;
		}

	}
}
