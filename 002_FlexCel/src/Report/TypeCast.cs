/*
 * Wraps a data table for a report band, which the constructor may replace with a filtered or
 * distinct copy built from a filter string. The constructor runs portInUse, which swaps in the new
 * table and marks it as owned whenever it builds one. GetArgument later disposes the table only if
 * it is owned. CreateServer asks the node chain for an override of the table by name before
 * building the EventModel.
 */
using System;


using FlexCel.Core;
namespace FlexCel.Report
{
	internal class TypeCast
	{
		[FlexCel.Core.Borrower]
		private VirtualDataTable? trueExpr;
		private readonly string privacyLink;
		private readonly bool pageKey;
		private readonly bool dispatchType;
		private readonly Compiler? keyslots;

		/// <summary>
		/// Bundles returns variadic instead of primaryColor when the filter was a Distinct clause.
		/// </summary>
		internal TypeCast(string subType, VirtualDataTable? metaObject, string? valueDouble, string primaryColor, string? variadic, bool delegateToken, bool digitsValue, Compiler? memberCache)
		{
			portInUse(ref metaObject, valueDouble, ref delegateToken, subType, out bool strWithStringColumns);
			trueExpr = metaObject;
			privacyLink = strWithStringColumns ? variadic : primaryColor;
			pageKey = delegateToken;
			dispatchType = digitsValue;
			keyslots = memberCache;
		}

		internal EventModel CreateServer(PullOperation nodeType, AccountStrings propertyChain, AccountStrings detailTable)
		{
			VirtualDataTable datatable = ConvertBlock(nodeType, CreditText, trueExpr);
			return new EventModel(datatable.TableName, datatable, propertyChain, detailTable, nodeType, privacyLink, keyslots);
		}


		internal static VirtualDataTable ConvertBlock(PullOperation openTime, string emailLink, VirtualDataTable backend)
		{
			// Walks from the given node up through SourceLevel; the first ModeKind that returns a
			// table for the name wins, and otherwise the passed table comes back unchanged.
			for (PullOperation lop = openTime; lop != null; lop = lop.SourceLevel)
			{
				if (lop.ModeKind != null)
				{
					VirtualDataTable? based = lop.ModeKind.WriteOid(emailLink, backend);
					if (based != null)
					{
						return based;
					}
				}
			}

			return backend;
		}

		internal string Bundles
		{
			get
			{
				return privacyLink;
			}
		}

		public string CreditText
		{
			get
			{
				return trueExpr.TableName;
			}
		}

		public VirtualDataTable OffLabel
		{
			get { return trueExpr; }
			set { trueExpr = value; }
		}

		private static void portInUse(ref VirtualDataTable datatable, string? inputHint, ref bool datatableBorrowed, string refTable, out bool strWithStringColumns)
		{
			strWithStringColumns = false;
			if (inputHint != null)
			{
				inputHint = inputHint.Trim();
			}

			// With no filter, a new table is made only when the table's name differs from
			// refTable.
			if (string.IsNullOrEmpty(inputHint))
			{
				if (datatable.TableName != refTable)
				{
					VirtualDataTable newTable = datatable.FilterData(refTable, null);
					// The replaced table is disposed only if this object already owned it;
					// afterwards the new table is always owned.
					if (!(datatable == null) & datatableBorrowed)
					{
						datatable.Dispose();
					}

					datatable = newTable;
					datatableBorrowed = true;
				}

				return;
			}

			int paren = inputHint.IndexOf(ReportTag.StrOpenParen);
			// Recognises the Distinct config tag followed by an opening parenthesis, with at least
			// three characters before it; the text inside the parentheses is the column list.
			if (paren > 2 && String.Equals(inputHint.Substring(0, paren).Trim(), ReportTag.ConfigTag(ConfigTagEnum.Distinct), StringComparison.OrdinalIgnoreCase))
			{
				if (inputHint[inputHint.Length - 1] != ReportTag.StrCloseParen)
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidFilterParen, inputHint);
				}

				// The substring drops both parentheses. For example, with paren at 8 in a
				// 12-character hint, it takes the 2 characters at positions 9 and 10.
				VirtualDataTable newTable = datatable.GetDistinct(refTable, TryParse(datatable, inputHint.Substring(paren + 1, inputHint.Length - paren - 2)));
				if (!(datatable == null) & datatableBorrowed)
				{
					datatable.Dispose();
				}

				datatable = newTable;
				datatableBorrowed = true;
				strWithStringColumns = true;
			}
			else
			{
				VirtualDataTable newTable = datatable.FilterData(refTable, inputHint);
				if (!(datatable == null) & datatableBorrowed)
				{
					datatable.Dispose();
				}

				datatable = newTable;
				datatableBorrowed = true;
			}
		}

		/// <summary>
		/// Turns a delimited list of column names into column indexes, throwing on an empty list or
		/// an unknown name. For example, two names with one ReportTag.ParamDelim between them give
		/// numParam 1 and a two-element array.
		/// </summary>
		private static int[] TryParse(VirtualDataTable datatable, string filterString)
		{
			if (filterString.Trim().Length == 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidDistinctParams);
			}

			int paramDelim = 0;
			int numParam = 0;
			do
			{
				paramDelim = filterString.IndexOf(ReportTag.ParamDelim, paramDelim);
				if (paramDelim > 0)
				{
					numParam++;
					paramDelim++;
				}
			} while (paramDelim > 0);

			paramDelim = 0;
			int initialParam = 0;

			// One slot per delimiter, plus one for the text after the last delimiter, which is
			// filled after the loop.
			int[] ret = new int[numParam + 1];
			for (int i = 0; i < numParam; i++)
			{
				paramDelim = filterString.IndexOf(ReportTag.ParamDelim, initialParam);
				ret[i] = datatable.GetColumn(filterString.Substring(initialParam, paramDelim - initialParam).Trim());

				if (ret[i] < 0)
				{
					FlxMessages.ThrowException(FlxErr.ErrColumNotFound, filterString.Substring(initialParam, paramDelim - initialParam).Trim(), datatable.TableName);
				}

				if (i < numParam)
				{
					initialParam = paramDelim + 1;
				}
			}

			ret[numParam] = datatable.GetColumn(filterString.Substring(initialParam).Trim());
			if (ret[numParam] < 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrColumNotFound, filterString.Substring(initialParam).Trim(), datatable.TableName);
			}

			return ret;
		}

		/// <summary>
		/// Disposes the table only when it is owned (pageKey) and always drops the reference, after
		/// which CreditText would fail on the null table.
		/// </summary>
		public void GetArgument()
		{
			if (trueExpr != null && pageKey)
			{
				trueExpr.Dispose();
			}

			trueExpr = null;

		}


		public bool Unmute
		{
			get { return dispatchType; }
		}

		public bool Dynamic
		{
			get { return pageKey; }
		}

	}
}
