/*
 * Base for single-column cell criteria. AddNamespaces strips a leading comparison operator from
 * text with CreateDbConfig, and IsUnicode picks the subclass that fits the remaining value. For
 * each row, SchemaChanged reads the cell at the stored column and FindOneById tests it by
 * relation. Equality goes through Subscribed; the other relations go through GetOptionParts, which
 * reports whether the value can be ordered and the sign of criterion against cell.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using ExcelTypes = System.Object;

namespace FlexCel.Core
{
	abstract class SubModule2 : Dynamic
	{
		/// <summary>
		/// Subclasses return false when the cell cannot be ordered against the criterion; otherwise
		/// result holds the sign of criterion compared with cell.
		/// </summary>
		internal abstract bool GetOptionParts(ExcelTypes c1, ref int result);
		internal abstract bool Subscribed(ExcelTypes c1);

		private readonly BooleanAuto relation;
		private readonly int columnIndex;
		internal SubModule2(BooleanAuto relation, int columnIndex)
		{
			this.relation = relation;
			this.columnIndex = columnIndex;
		}

		internal static SpecBaseBase AddNamespaces(ExcelTypes c1, int column, bool patternMatch)
		{
			BooleanAuto relationType = BooleanAuto.UnknownBang;
			string s1 = c1 as string;
			if (s1 != null)
			{
				// Only text can carry an operator; other values keep the default equality
				// relation.
				CreateDbConfig(ref s1, out relationType);
				c1 = s1;
			}
			return IsUnicode(relationType, column, c1, patternMatch);
		}


		internal override bool SchemaChanged(ExcelFile excel, TEvalState core, TEvaluationId manifest, int sheetIndex, int rowIndex)
		{
			// The cell value is normalized with the workbook's 1904 date setting before matching.
			object cellValue = TExcelTypes.ConvertToAllowedObject(excel.Adjust(sheetIndex, rowIndex, columnIndex, -1, core, manifest), excel.OptionsDates1904);
			return FindOneById(cellValue);
		}


		internal static SpecBaseBase IsUnicode(BooleanAuto relation, int column, ExcelTypes criteria, bool patternMatch)
		{
			// The checks run in order, so text that parses as a number in the current culture
			// becomes a numeric criterion before the true, false or error token names are tried.
			if (criteria == null) return new ComposedType(relation, column);

			string sCriteria = ReactiveList.ValueToText(criteria);
			double d = 0;
			TFlxFormulaErrorValue err;
			if (criteria is double) return new EditingMode(relation, column, (double)criteria);
			if (BaseType.TryParseNumber(sCriteria.Trim(), System.Globalization.CultureInfo.CurrentCulture, out d)) return new EditingMode(relation, column, d);

			if (criteria is bool)
				return new HttpCache(relation, column, (bool)criteria);

			if (string.Equals(sCriteria, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
				return new HttpCache(relation, column, true);
			if (string.Equals(sCriteria, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
				return new HttpCache(relation, column, false);

			if (criteria is TFlxFormulaErrorValue)
				return new MongoUser(relation, column, (TFlxFormulaErrorValue)criteria);

			if (TFormulaMessages.InsertComments(sCriteria.Trim(), out err))
				return new MongoUser(relation, column, err);

			// With patternMatch, any remaining text becomes a pattern criterion instead of plain
			// text.
			if (patternMatch) return new BodyExpr(relation, column, sCriteria, criteria is TFlxFormulaErrorValue);

			return new DomainImplB(relation, column, sCriteria);
		}


		/// <summary>
		/// Reads one or two leading token characters and removes them. fmEQ gives UnknownBang, fmLT
		/// then fmGT gives Instance, fmLT then fmEQ gives Restrictions and a lone fmLT gives
		/// ClearAll. fmGT then fmEQ gives NoValue and a lone fmGT gives ClauseRole. Null or empty
		/// text, or text without an operator, is left unchanged with UnknownBang.
		/// </summary>
		internal static void CreateDbConfig(ref string findTerms, out BooleanAuto relationType)
		{
			relationType = BooleanAuto.UnknownBang;
			string sValue = findTerms;
			if (sValue == null || sValue.Length <= 0) return;

			if (sValue[0] == TFormulaMessages.TokenChar(TFormulaToken.fmEQ))
			{
				relationType = BooleanAuto.UnknownBang;
				findTerms = sValue.Substring(1);
			}
			else if (sValue[0] == TFormulaMessages.TokenChar(TFormulaToken.fmLT))
			{
				if (sValue.Length > 1)
				{
					if (sValue[1] == TFormulaMessages.TokenChar(TFormulaToken.fmGT))
					{
						relationType = BooleanAuto.Instance;
						findTerms = sValue.Substring(2);
					}
					else if (sValue[1] == TFormulaMessages.TokenChar(TFormulaToken.fmEQ))
					{
						relationType = BooleanAuto.Restrictions;
						findTerms = sValue.Substring(2);
					}
					else
					{
						relationType = BooleanAuto.ClearAll;
						findTerms = sValue.Substring(1);
					}
				}
				else
				{
					relationType = BooleanAuto.ClearAll;
					findTerms = sValue.Substring(1);
				}
			}
			else if (sValue[0] == TFormulaMessages.TokenChar(TFormulaToken.fmGT))
			{
				if (sValue.Length > 1 && sValue[1] == TFormulaMessages.TokenChar(TFormulaToken.fmEQ))
				{
					relationType = BooleanAuto.NoValue;
					findTerms = sValue.Substring(2);
				}
				else
				{
					relationType = BooleanAuto.ClauseRole;
					findTerms = sValue.Substring(1);
				}

			}
		}

		internal virtual bool AddBlockMap(ExcelTypes value)
		{
			int retVal = 0;
			// Not-equal holds when the cell cannot be ordered against the criterion or differs
			// from it.
			return !GetOptionParts(value, ref retVal) || retVal != 0;
		}

		internal bool FindOneById(ExcelTypes value)
		{
			int retVal = 0;
			switch (relation)
			{
				case BooleanAuto.UnknownBang:
					return Subscribed(value);
				case BooleanAuto.Instance:
					return AddBlockMap(value);

				// Because retVal carries the sign of criterion minus cell, ClauseRole (a lone
				// fmGT) matches cells above the criterion and ClearAll (a lone fmLT) matches cells
				// below it. Cells that cannot be ordered fail every ordered relation.
				case BooleanAuto.ClauseRole:
					{
						if (GetOptionParts(value, ref retVal) && retVal < 0) return true;
						break;
					}
				case BooleanAuto.NoValue:
					{
						if (GetOptionParts(value, ref retVal) && retVal <= 0) return true;
						break;
					}
				case BooleanAuto.ClearAll:
					{
						if (GetOptionParts(value, ref retVal) && retVal > 0) return true;
						break;
					}
				case BooleanAuto.Restrictions:
					{
						if (GetOptionParts(value, ref retVal) && retVal >= 0) return true;
						break;
					}
			}

			// Any relation not listed matches nothing.
			return false;
		}
	}
}
