/*
 * Holds more formula-function tokens and shared helpers. ClaimsRequest.GetMvid folds each argument
 * into a ThingService total through a caller-supplied aggregator. Search2, Test2x0 and AssignTypes
 * walk two grids in step and pair only cells where both hold numbers, giving means, sums of
 * squared deviations and sums of cross products. TableRequest evaluates its second argument with
 * an aggregator built from its first, and GoToStatement reads and range-checks six numeric
 * arguments. FormatterBase is a value-compared record of four TreeTraversal parts that can be
 * rebuilt through a converter.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
	#region GoTo

	internal sealed class InfoNode: FuncBuilder
	{
		internal InfoNode(int nArgs, TParsedTokenKind markerElement, TFunctionAndCache lookup)
			: base(nArgs, markerElement, lookup, 0, false)
		{
		}
	}
	#endregion

	#region Table
	internal sealed class TableRequest : TFunctionToken
	{
		internal TableRequest(TParsedTokenKind markerElement, TFunctionAndCache lookup)
			: base(2, markerElement, lookup)
		{
		}

		internal override object Evaluate(TParsedTokenList stack, TFormulaCellContext addra, TRangeAggregator vars, TEvalState builder, TEvaluationId CancellationToken)
		{
			// A non-array first argument is replaced by a 1x1 array holding a null cell, so
			// NotFinalComma always gets a grid.
			object[,] Dates = stack.EvaluateNextWith(addra, UserModel.YOrigin, builder, CancellationToken) as object[,];
			if (Dates == null) Dates = new object[1, 1];
			SelectQuery rKnownsRowRow = SelectQuery.NotFinalComma(Dates);
			// If no aggregator can be built from that grid the result is #N/A.
			if (rKnownsRowRow == null) return TFlxFormulaErrorValue.ErrNA;

			object result = stack.EvaluateNextWith(addra, rKnownsRowRow, builder, CancellationToken);
			if (result is TFlxFormulaErrorValue) return result;

			object[,] ret = result as object[,];
			// Only an array result is returned; any other non-error value becomes #N/A.
			if (ret == null) return TFlxFormulaErrorValue.ErrNA;
			return ret;
		}
	}
	#endregion

	#region Lookup
	internal abstract class ClaimsRequest: TFunctionToken
	{
		internal ClaimsRequest(int narg, TParsedTokenKind markerElement, TFunctionAndCache lookup): base(narg, markerElement, lookup)
		{
		}
		/// <summary>
		/// Evaluates narg arguments with vars and adds them into one ThingService. Arrays are first
		/// reduced by vars, and any ThingService that comes back has its total and count added.
		/// Single values go through ReadFile, TRUE and FALSE count as 1 and 0, and numbers are
		/// folded in by vars.ReadEndArray. The first error stops the loop, setting Ptrmode and
		/// storing the error in ScrollStart, so arguments after it are not evaluated.
		/// </summary>
		internal static ThingService GetMvid(int narg, TParsedTokenList stack, TFormulaCellContext addra, TRangeAggregator vars, TEvalState builder, TEvaluationId CancellationToken, bool isMin)
		{
			ThingService ret = new ThingService(0.0, 0L);

			for (int i = 0; i < narg; i++)
			{
				object o = stack.EvaluateNextWith(addra, vars, builder, CancellationToken);
				if (o is TFlxFormulaErrorValue)
				{
					ret.Ptrmode = true;
					ret.ScrollStart = (TFlxFormulaErrorValue)o;
					return ret;
				}

				object[,] r = o as object[,];
				if (r != null) o = vars.VariadicArgs3c(r);

				ThingService avgr = o as ThingService;
				if (avgr != null)
				{
					ret.SearchTerm += avgr.SearchTerm;
					ret.Prepare4 += avgr.Prepare4;
				}
				else
				{
					o = TParsedToken.ReadFile(o, addra.Dates1904);
					if (o is bool) o = (bool)o ? 1.0 : 0.0;
					if (o is double)
					{
						vars.ReadEndArray(ret, (double)o);
					}
					else
					{
						// A scalar that is neither number nor boolean after ReadFile, such as
						// text, gives #VALUE!.
						ret.Ptrmode = true;
						ret.ScrollStart = TFlxFormulaErrorValue.ErrValue;
						return ret;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Sums (a - x)(b - y) over paired numeric cells of ws1 and ws2, with x and y as the means.
		/// The four dimension indices choose which dimension of ws1 is compared with which of ws2,
		/// so grids of different orientation can be paired; a size mismatch returns #N/A.
		/// </summary>
		internal static object Search2(object[,] ws1, object[,] ws2,double x, double y, int RowName, int ClientName,  int UnitName, int BufferName)
		{
			if (ws1.GetLength(RowName) != ws2.GetLength(ClientName) || ws1.GetLength(UnitName) != ws2.GetLength(BufferName)) return TFlxFormulaErrorValue.ErrNA;

			double ret = 0;
			// ws2 is walked backwards row-major by its own counters: for a 2x3 ws2 the order is
			// (1,2),(1,1),(1,0),(0,2), so the k-th cell from the end of ws1 meets the k-th from
			// the end of ws2.
			int ws2Width = ws2.GetLength(1);
			int ws2X = ws2Width - 1;
			int ws2Y = ws2.GetLength(0) - 1;
			for (int wsx = ws1.GetLength(RowName) - 1; wsx >= 0; wsx--)
			{
				for (int wsy = ws1.GetLength(UnitName) - 1; wsy >= 0; wsy--)
				{
					// Pairs with a non-number on either side are skipped, but both walks still
					// advance so later pairs stay aligned.
					if (ws1[wsx, wsy] is double && ws2[ws2Y, ws2X] is double)
					{
						ret += (((double)ws1[wsx, wsy]) - x) * ((double)ws2[ws2Y, ws2X] - y);
					}
					ws2X--;
					if (ws2X < 0)
					{
						ws2X = ws2Width - 1;
						ws2Y--;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Means of paired numeric cells, walked the same way as Search2. Example: x cells 1, 2,
		/// text against y cells 4, 6, 8 keep two pairs, so n = 2, x = 1.5, y = 5.
		/// </summary>
		internal static object Test2x0(object[,] xArray, object[,] yArray, out double n, out double x, out double y, int XRow, int YRow, int XCol, int YCol)
		{
			n = 0;
			x = 0;
			y = 0;
			if(xArray.GetLength(XRow) != yArray.GetLength(YRow) || xArray.GetLength(XCol) != yArray.GetLength(YCol))
				return TFlxFormulaErrorValue.ErrNA;
			int yWidth = yArray.GetLength(1);
			int yX = yWidth - 1;
			int yY = yArray.GetLength(0) - 1;
			for(int xx = xArray.GetLength(XRow) - 1; xx >= 0; xx--)
			{
				for(int xy = xArray.GetLength(XCol) - 1; xy >= 0; xy--)
				{
					if(xArray[xx, xy] is double && yArray[yY, yX] is double)
					{
						x += (double)xArray[xx, xy];
						y += (double)yArray[yY, yX];
						n += 1;
					}
					yX--;
					if(yX < 0)
					{
						yX = yWidth - 1;
						yY--;
					}
				}
			}
			// With no numeric pair there is no mean, so #DIV/0! is returned with x and y left at
			// zero.
			if(n <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			x = x / n;
			y = y / n;
			return null;
		}

		
		/// <summary>
		/// Sums squared deviations from the given means x and y over the same numeric pairs, so sXX
		/// and sYY cover the cells Test2x0 averaged when called with the same grids and indices. It
		/// returns null even when no pair is numeric, leaving both sums zero.
		/// </summary>
		internal static object AssignTypes(object[,] xArray, object[,] yArray, double x, double y, out double sXX, out double sYY, 
			int XRow, int YRow, int XCol, int YCol)
		{
			sXX = 0;
			sYY = 0;

			if(xArray.GetLength(XRow) != yArray.GetLength(YRow) || xArray.GetLength(XCol) != yArray.GetLength(YCol))
				return TFlxFormulaErrorValue.ErrNA;

			int yWidth = yArray.GetLength(1);
			int yX = yWidth - 1;
			int yY = yArray.GetLength(0) - 1;
			for(int xx = xArray.GetLength(XRow) - 1; xx >= 0; xx--)
			{
				for(int xy = xArray.GetLength(XCol) - 1; xy >= 0; xy--)
				{
					if(xArray[xx, xy] is double && yArray[yY, yX] is double)
					{
						double a = (double)xArray[xx, xy] - x;
						sXX += a * a;

						double b = (double)yArray[yY, yX] - y;
						sYY += b * b;
					}
					yX--;
					if(yX < 0)
					{
						yX = yWidth - 1;
						yY--;
					}
				}
			}

			return null;
		}
	}
	#endregion

	#region Required inputs

	internal abstract class GoToStatement: TFunctionToken
	{
		internal GoToStatement(TParsedTokenKind markerElement, TFunctionAndCache lookup)
			: base(6, markerElement, lookup)
		{
		}

		/// <summary>
		/// Reads six arguments in this order and stores each in the out parameter named here: type
		/// into fv, then v, i, n, target and commission. Returns null when all pass, otherwise the
		/// error found or #VALUE!/#NUM!. Out values read before a failure stay set.
		/// </summary>
		protected object AssertUnmap(TParsedTokenList stack, TFormulaCellContext addra, TEvalState vars, TEvaluationId currentCell, out
			double commission, out double target, out double n, out double i, out double v, out int fv)
		{
			commission = 0;
			target = 0;
			i = 0;
			v = 0;
			fv = 0;
			n = 0;

			object ty = stack.EvaluateNext(addra, vars, currentCell);
			if (ty is TFlxFormulaErrorValue) return ty;
			// type must already be a number; unlike the later arguments it is not converted, so
			// text gives #VALUE!, and only exactly 0 or 1 passes.
			if (!(ty is double)) return TFlxFormulaErrorValue.ErrValue;
			double type = (double)ty;
			if (type != 0 && type != 1) return TFlxFormulaErrorValue.ErrNum;
			if (type != 0) fv = 1;

			object ends = stack.EvaluateNext(addra, vars, currentCell);
			if (ends is TFlxFormulaErrorValue) return ends;
			if (!TParsedToken.Whitespace(ends, out v, addra.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (v < 1) return TFlxFormulaErrorValue.ErrNum;

			object per = stack.EvaluateNext(addra, vars, currentCell);
			if (per is TFlxFormulaErrorValue) return per;
			if (!TParsedToken.Whitespace(per, out i, addra.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (i < 1) return TFlxFormulaErrorValue.ErrNum;
			// i must fall within 1..v, and v must not exceed target; for example v 5 with target 4
			// gives #NUM!.
			if (i > v) return TFlxFormulaErrorValue.ErrNum;

			object nowResult = stack.EvaluateNext(addra, vars, currentCell);
			if (nowResult is TFlxFormulaErrorValue) return nowResult;
			if (!TParsedToken.Whitespace(nowResult, out n, addra.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (n <= 0) return TFlxFormulaErrorValue.ErrNum;


			object nper = stack.EvaluateNext(addra, vars, currentCell);
			if (nper is TFlxFormulaErrorValue) return nper;
			if (!TParsedToken.Whitespace(nper, out target, addra.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (target <= 0) return TFlxFormulaErrorValue.ErrNum;

			if (v > target) return TFlxFormulaErrorValue.ErrNum;

			object ate = stack.EvaluateNext(addra, vars, currentCell);
			if (ate is TFlxFormulaErrorValue) return ate;
			if (!TParsedToken.Whitespace(ate, out commission, addra.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (commission <= 0) return TFlxFormulaErrorValue.ErrNum;

			return null;
		}

	}

	#endregion

	#region Data
	/// <summary>
	/// Groups a cell address with its rich text and its plain text.
	/// </summary>
	internal class TYPE_ENUM
	{
		public TCellAddress MappingOrder;
		public TRichString WindowsRuntime;
		public string CustomerID;

		public TYPE_ENUM(TCellAddress cellAddress, TRichString richText, string text)
		{
			MappingOrder = cellAddress;
			WindowsRuntime = richText;
			CustomerID = text;
		}
	}

	internal class FormatterBase : ArrayBuilder
	{
		internal TreeTraversal TcpEnvelope;
		internal TreeTraversal Fwdref;
		internal TreeTraversal CategoryName;
		internal TreeTraversal Pseudo;

		internal FormatterBase()
		{
			// Copies made by EnumFields get this TopLevels value from the constructor, not from
			// the source object.
			TopLevels = GrantTypes.Expander;
		}

		/// <summary>
		/// Value equality over the four parts; object.Equals treats two nulls as equal and a null
		/// against a non-null as different.
		/// </summary>
		public override bool Equals(object obj)
		{
			FormatterBase other = obj as FormatterBase;
			if (other == null) return false;
			if (!object.Equals(TcpEnvelope, other.TcpEnvelope)) return false;
			if (!object.Equals(Fwdref, other.Fwdref)) return false;
			if (!object.Equals(CategoryName, other.CategoryName)) return false;
			if (!object.Equals(Pseudo, other.Pseudo)) return false;
			return true;
		}

		public override int GetHashCode()
		{
			// Hashes the same four fields Equals compares, so equal objects get equal hashes.
			return FindAllCommand.ScalePoint(new object[] { TcpEnvelope, Fwdref, CategoryName, Pseudo });
		}

		/// <summary>
		/// Builds a new FormatterBase whose parts are each converted by AddProperty; null parts
		/// stay null.
		/// </summary>
		public override ArrayBuilder EnumFields(ConverterBase converter)
		{
			FormatterBase result = new FormatterBase();
			if (TcpEnvelope != null) result.TcpEnvelope = TcpEnvelope.AddProperty(converter);
			if (Fwdref != null) result.Fwdref = Fwdref.AddProperty(converter);
			if (CategoryName != null) result.CategoryName = CategoryName.AddProperty(converter);
			if (Pseudo != null) result.Pseudo = Pseudo.AddProperty(converter);
			return result;
		}
	}
	#endregion

}
