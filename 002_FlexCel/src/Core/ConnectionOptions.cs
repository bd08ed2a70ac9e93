/*
 * Evaluates two formula functions that call a function value (the MixinsFixture read from the
 * first token) once for each element of range or array arguments. Each call pushes its arguments
 * as a GetCommand array through VersionField.NullSafeTrim and runs GetAclImpl. It then pops the
 * arguments with VersionField.GetSessionID in a finally block, so the push stays balanced even
 * when evaluation throws. SendOverHttp maps the callee over several arguments, position by
 * position, into a new array. MacNewLine folds a single range or array into one accumulated value.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class SendOverHttp : TFunctionToken
	{
		#region Constructors
		internal SendOverHttp(int Option, TParsedTokenKind UserAccount, TFunctionAndCache DefaultWindow): base(Option, UserAccount, DefaultWindow){}
		#endregion
	
		internal override object Evaluate(TParsedTokenList TextAlignients, TFormulaCellContext Menu, TRangeAggregator PostRenderPage, TEvalState ThumbnailPath, TEvaluationId KeyAlts)
		{
			// A first result that is not a MixinsFixture, including an error value, ends
			// evaluation with ErrValue before any other argument is read.
			MixinsFixture VolatileExpr = TextAlignients.EvaluateNext(Menu, ThumbnailPath, KeyAlts) as MixinsFixture;
			if (VolatileExpr == null) return TFlxFormulaErrorValue.ErrValue;

			// The remaining ArgCount - 1 arguments are read into this array from its last slot
			// down. With a single argument the array is empty, both maxima stay 0, and the call
			// returns ErrValue.
			DtoObject[] m = new DtoObject[checked(ArgCount - 1)];

			int maxRows = 0;
			int maxCols = 0;
			// maxStartRows and maxStartCols hold the smallest first-dimension and second-dimension
			// size seen over all arguments, with -1 meaning none yet. maxCols and maxRows hold the
			// largest.
			int maxStartRows = -1;
			int maxStartCols = -1;

			for (int i = m.Length - 1; i >= 0; i--)
			{
				int rowCount = 0;
				int colCount = 0;

				TFlxFormulaErrorValue res = TParsedToken.GetStackValue(TextAlignients, Menu, ThumbnailPath, KeyAlts, out m[i].UnaryAddress, out m[i].SizeOf, out m[i].TheCall, TFlxFormulaErrorValue.ErrValue, true, false, false);
				if (res != TFlxFormulaErrorValue.ValueRef) return res;
				
					if (m[i].UnaryAddress != null)
					{
						// A reference whose two corners have different FireMethod values is
						// rejected. Otherwise its size is the absolute span on each axis plus one,
						// so reversed corners still count: GetterRole 5 and 3 give 3.
						if (m[i].UnaryAddress.FireMethod != m[i].SizeOf.FireMethod) return TFlxFormulaErrorValue.ErrValue;
						colCount = checked(Math.Abs(m[i].SizeOf.GetterRole - m[i].UnaryAddress.GetterRole) + 1);
						rowCount = checked(Math.Abs(m[i].SizeOf.Scrollable - m[i].UnaryAddress.Scrollable) + 1);
						
					}
					else if (m[i].TheCall != null)
					{
						colCount = m[i].TheCall.GetLength(0);
						rowCount =  m[i].TheCall.GetLength(1);
					}
					else return TFlxFormulaErrorValue.ErrValue;

				if (colCount > maxCols) maxCols = colCount;
				if (rowCount > maxRows) maxRows = rowCount;

				if (maxStartRows < 0 || colCount < maxStartRows) maxStartRows = colCount;
				if (maxStartCols < 0 || rowCount < maxStartCols) maxStartCols = rowCount;
			}

			if (maxCols == 0 || maxRows == 0) return TFlxFormulaErrorValue.ErrValue;

			object[,] ret = new object[maxCols, maxRows];

			for (int row = 0; row < maxCols; row++)
			{
				for (int col = 0; col < maxRows; col++)
				{
					// The result takes the largest size on each axis, and positions outside the
					// smallest argument get ErrNA. Example: arguments sized 3x1 and 2x1 give a 3x1
					// result whose position [2,0] is ErrNA, because 2 is not below maxStartRows 2.
					if (row >= maxStartRows || col >= maxStartCols) ret[row, col] = TFlxFormulaErrorValue.ErrNA;
					else
					{
						GetCommand[] vals = new GetCommand[m.Length];
						for (int i = 0; i < m.Length; i++)
							vals[i] = new GetCommand(null, IsUpperCase(ThumbnailPath, KeyAlts, m[i].TheCall, m[i].UnaryAddress, m[i].SizeOf, row, col));

                        // One value per argument, taken at the same position, is pushed before the
                        // call and popped in the finally block whatever GetAclImpl does.
                        ThumbnailPath.VersionField.NullSafeTrim(vals);
						try
						{
							ret[row, col] = TParsedToken.GetMappings(VolatileExpr.GetAclImpl(Menu, PostRenderPage, ThumbnailPath, KeyAlts));
						}
						finally
						{
							ThumbnailPath.VersionField.GetSessionID();
						}
					}
				}
			}
			return ret;
		}
	}

	internal sealed class MacNewLine : TFunctionToken
	{
		#region Constructors
		internal MacNewLine(int MAX113, TParsedTokenKind Commuting, TFunctionAndCache NodeType): base(MAX113, Commuting, NodeType){}
		#endregion
	
		internal override object Evaluate(TParsedTokenList Style, TFormulaCellContext ReturnErr, TRangeAggregator AllRecordsProcessed, TEvalState AllRecords, TEvaluationId SendFlags)
		{
			MixinsFixture VolatileExpr = Style.EvaluateNext(ReturnErr, AllRecords, SendFlags) as MixinsFixture;
			if (VolatileExpr == null) return TFlxFormulaErrorValue.ErrValue;

			object[,] accessor;
			TCellRef cStart, p;
			TFlxFormulaErrorValue result = TParsedToken.GetStackValue(Style, ReturnErr, AllRecords, SendFlags, out cStart, out p, out accessor, TFlxFormulaErrorValue.ErrRef, true, true, false);
			if (result != TFlxFormulaErrorValue.ValueRef) return result;

			// The value after the range or array is the starting accumulator; a TMissingArg here
			// means no start value was given.
			object oReceiver = Style.EvaluateNext(ReturnErr, AllRecords, SendFlags);

			int xLength, yLength; object oYLength;
			if (!TParsedToken.IsInReplace2(cStart, p, accessor, out yLength, out xLength, out oYLength)) return oYLength;
			for (int row = 0; row < yLength; row++)
			{
				for (int col = 0; col < xLength; col++)
				{
					// Without a start value the first element becomes the accumulator without a
					// call, so the callee runs one time fewer than the element count.
					if (oReceiver is TMissingArg && row == 0 && col == 0) oReceiver = IsUpperCase(AllRecords, SendFlags, accessor, cStart, p, row, col);
					else
					{
						// Each call receives the accumulator and then the current element,
						// visiting elements along the second dimension within each first-dimension
						// position. Its mapped result replaces the accumulator for the next
						// element.
						GetCommand[] vals = new GetCommand[2];
						vals[0] = new GetCommand(null, oReceiver);
						vals[1] = new GetCommand(null, IsUpperCase(AllRecords, SendFlags, accessor, cStart, p, row, col));


                        AllRecords.VersionField.NullSafeTrim(vals);
						try
						{
							oReceiver = TParsedToken.GetMappings(VolatileExpr.GetAclImpl(ReturnErr, AllRecordsProcessed, AllRecords, SendFlags));
						}
						finally
						{
							AllRecords.VersionField.GetSessionID();
						}
					}
				}
			}
			return oReceiver;
		}
	}
}
