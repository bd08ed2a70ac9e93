/*
 * Evaluates a SWITCH: one expression is compared with a list of case values, and the result paired
 * with the first equal case is returned, with an optional trailing default. TestSlaveOk parses the
 * first argument as the expression and the rest as case and result pairs. FromObjectUri evaluates
 * the expression once per call and walks the cases in order. IsNullOrZero evaluates the chosen
 * result, or stores ErrNA when no case matches. The workbook's 1904 date setting is kept so that
 * both sides of each comparison are converted the same way.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
    internal class RESTCommand : SearchPanel
    {
        private readonly TOneCellValue Successors;
        private readonly UnknownType[] PublicKey;
        /// <summary>
        /// Copy of the workbook's OptionsDates1904, passed to ConvertToAllowedObject for both sides
        /// of every comparison.
        /// </summary>
        private readonly bool HTTOPLEFT;

        internal RESTCommand(string mapBsonArrayTo, TOneCellValue writeSymbols, TOneCellValue monthlyToken, UnknownType[] confirmed, bool fullUrl)
            : base(mapBsonArrayTo, TValueType.SWITCH, -1)
        {
            Successors = monthlyToken;
            PublicKey = confirmed;
            HTTOPLEFT = fullUrl;
        }

        internal static RESTCommand TestSlaveOk(ExcelFile xls, MainStrings mainFolder, int findCoffeeShop, MasterWithList defaultCursor, FlexCelReport seatInfoId, TOneCellValue finallyToken, TRichString shouldBeMapped, TRichString mainWindowBusy)
        {
            List<TRichString> args = new List<TRichString>();
            ActionLog.ObjectFromYaml(shouldBeMapped, mainWindowBusy, args);

            if (args.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, shouldBeMapped.ToString());
            // Needs the expression plus at least one case and its result. The argument count
            // halved gives the entries: expr, m1, r1, d gives two entries, one of them a default,
            // while expr, m1, r1, m2, r2 also gives two entries but no default.
            var ret = new UnknownType[args.Count / 2];
            int ap;
            for (int i = 0; i < ret.Length; i++)
            {
                // Entry i takes args[idx] as its match and args[idx+1] as its result while both
                // exist. When idx is the last argument, the entry has no match and becomes the
                // default. Example: with expr, m1, r1, d the second entry gets idx 3, the last
                // index, so d becomes the default.
                int idx = 1 + i * 2;
                if (idx < args.Count - 1)
                {
                    ret[i].Normal = args[idx].ToString();
                    ret[i].ReferenceId = new FlowBranching(args[idx].ToString(), xls, defaultCursor, seatInfoId, mainFolder);
                    idx++;
                }
                else
                {
                    // The default entry keeps a null ReferenceId, which FromObjectUri treats as
                    // always matching. Since it comes last, it is reached only after every real
                    // case fails.
                    ret[i].Normal = "(default)";
                }
                int ap2 = findCoffeeShop;
                ret[i].ParentContext = ActionLog.DisableAsync(ActionLog.Listen(xls, args[idx], ref ap2), xls, mainFolder, ap2, defaultCursor, seatInfoId);
            }

            ap = findCoffeeShop;
            return new RESTCommand(shouldBeMapped.ToString(), finallyToken, ActionLog.DisableAsync(ActionLog.Listen(xls, args[0], ref ap), xls, mainFolder, ap, defaultCursor, seatInfoId), ret, xls.OptionsDates1904);
        }


        #region IDisposable Members

        /// <summary>
        /// Releases the switch expression and every result value. The base cleanup runs in finally,
        /// so it still happens if one of them throws.
        /// </summary>
        protected override void Dispose(bool managed)
        {
            try
            {
                if (managed)
                {
                    if (Successors != null) Successors.Dispose();
					if (PublicKey != null)
					{
						for (int i = 0; i < PublicKey.Length; i++)
							if (PublicKey[i].ParentContext != null)
								PublicKey[i].ParentContext.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(managed);
			}
		}
        #endregion

        protected override void IsNullOrZero(int i1, int value2v, int value3, int value4, DynamicDrop valToReturn2)
        {
            base.IsNullOrZero(i1, value2v, value3, value4, valToReturn2);
            TOneCellValue pc = FromObjectUri(i1, value2v, value3, value4, valToReturn2.SpanStack, valToReturn2.LoadFactorPerc);
            if (pc == null) { valToReturn2.NextRoleIndex = TFlxFormulaErrorValue.ErrNA; return; }
            pc.Test2x1x0(i1, value2v, value3, value4, valToReturn2);
        }

        internal override TOneCellValue FromObjectUri(int row, int col, int hColInd, int vRowInd, ForeignKey direct, int active)
        {
            // The switch expression is evaluated once into its own DynamicDrop, and that value is
            // reused for every case.
            DynamicDrop ddo = new DynamicDrop(direct);
            Successors.Test2x1x0(row, col, hColInd, vRowInd, ddo);

            for (int i = 0; i < PublicKey.Length; i++)
            {
                if (PublicKey[i].ReferenceId == null || TestHelloWorld(ddo.NextRoleIndex, PublicKey[i].ReferenceId.AsWrite(row, col, hColInd, vRowInd, direct, active)))
                {
                    // When a ForeignKey is given, a trace such as (switch)value = case is recorded
                    // on it before returning.
                    if (direct != null) direct.GenerateId("(switch)" + SearchPane.AddScope(ddo.NextRoleIndex) + " = "+ PublicKey[i].Normal, true);
                    return PublicKey[i].ParentContext;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares the two values after converting each with the stored date setting. An error
        /// result counts as not equal; otherwise only a result of 0 counts as equal.
        /// </summary>
        private bool TestHelloWorld(object context, object nonceContext)
        {
            object ret = UrlStatus.WithFlags(TExcelTypes.ConvertToAllowedObject(context, HTTOPLEFT), TExcelTypes.ConvertToAllowedObject(nonceContext, HTTOPLEFT));
            if (ret is TFlxFormulaErrorValue) return false;
            return (int)ret == 0;
        }
    }
}
