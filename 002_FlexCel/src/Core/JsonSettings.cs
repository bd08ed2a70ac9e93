/*
 * Builds a CSDemo node whose work runs against positions in ctx, saved with GetCredentials and
 * restored with WriteLabelList. BuildAttribute reads PropertyMapped - 1 MongoQueryable entries
 * through ZoomIn after GetExactType, checks their count against throwOnError.EndXPos, and
 * registers each through EnumeratorTest. ParseRoot runs that check, then evaluates through Reshow
 * on a Locate result with Division set. StarRegister1 reads the same entries to collect their
 * names, then rebuilds the nodes between the two saved positions, letting each NativeType be
 * replaced through ModifyStack.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class JsonSettings : CSDemo
	{
		internal JsonSettings(int aParams, OAuthProvider aArray, TrampolineSym aToken)
			: base(aParams, aArray, aToken)
		{
		}

        internal override object TryGetType(ChangePassword ctx, DoubleOps wb, MisfireHandler workingCell, TEvalState throwOnError, CodeTimer enableIterations)
        {
            // Moves ctx one past the current position; the TypeRefProps built below receives that
            // same position.
            int l = ctx.GetCredentials() + 1;
            ctx.WriteLabelList(l);

            if (!ctx.TestMapGuid())
            {
                return TFlxFormulaErrorValue.ErrNA;
            } 

            return new TypeRefProps(ctx, l, throwOnError.EndXPos);
        }

        internal TFlxFormulaErrorValue BuildAttribute(ChangePassword ctx, DoubleOps wb, MisfireHandler workingCell, TEvalState throwOnError, CodeTimer enableIterations)
        {
            // The position saved here is restored in the finally block, so ctx ends where it
            // started on every return path, including the early error returns.
            int l = ctx.GetCredentials();
            try
            {
                // ErrCalc when EndXPos has no ControlPoints.
                if (throwOnError.EndXPos.ControlPoints == 0)
                {
                    return TFlxFormulaErrorValue.ErrCalc;
                }

                // ParseTypeName may not exceed PropertyMapped - 1, the number of entries read
                // below; with PropertyMapped 4, a value of 4 gives ErrValue.
                if (throwOnError.EndXPos.ParseTypeName() > PropertyMapped - 1)
                {
                    return TFlxFormulaErrorValue.ErrValue;
                }

                ctx.GetExactType();

                // Entries are read last-first: the first read fills names[PropertyMapped - 2] and
                // the last fills names[0]. Any entry that is not a MongoQueryable gives ErrNA.
                MongoQueryable[] names = new MongoQueryable[PropertyMapped - 1];
                int nKeep = 0;
                for (int i = PropertyMapped - 2; i >= 0; i--)
                {
                    MongoQueryable? mn = ctx.ZoomIn() as MongoQueryable;
                    if (mn == null)
                    {
                        return TFlxFormulaErrorValue.ErrNA;
                    }

                    names[i] = mn;
                    // IgnoreCase entries are counted because they make up for a shortfall in the
                    // check below.
                    if (mn.IgnoreCase) nKeep++;
                }

                // With PropertyMapped 4 (three names), ParseTypeName 2 plus one IgnoreCase entry
                // passes (2 + 1 = 3), while ParseTypeName 1 with none fails.
                if (throwOnError.EndXPos.ParseTypeName() + nKeep < PropertyMapped - 1)
                {
                    return TFlxFormulaErrorValue.ErrValue;
                }

                for (int i = 0; i < names.Length; i++)
                {
                    // Registers the names in index order, each with its IgnoreCase flag.
                    throwOnError.EndXPos.EnumeratorTest(i, names[i].IListProperty, names[i].IgnoreCase);
                }
            }
            finally
            {
                ctx.WriteLabelList(l);
            }
            // ParseRoot treats 255 as success; every other value is an error to return.
            return (TFlxFormulaErrorValue)255;
        }

        internal object ParseRoot(ChangePassword ctx, DoubleOps wb, MisfireHandler workingCell, TEvalState throwOnError, CodeTimer enableIterations)
        {
            var err = BuildAttribute(ctx, wb, workingCell, throwOnError, enableIterations);
            // Any value other than 255 is an error from BuildAttribute and is returned before
            // evaluation.
            if (err != (TFlxFormulaErrorValue)255) return err;


            // Division is set on the DoubleOps returned by Locate, not on wb, before Reshow
            // evaluates with it.
            var wbAlias = wb.Locate();
            wbAlias.Division = true;

            return ctx.Reshow(wbAlias, throwOnError, enableIterations);
        }

        public NotFound[] StarRegister1(ChangePassword ctx, ArityException names)
        {
            // Names are compared case-insensitively, so entries that differ only in letter case
            // count as one.
            var avoidNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int l = ctx.GetCredentials();
            ctx.GetExactType();

            // Reads the same PropertyMapped - 1 entries as BuildAttribute; a non-MongoQueryable
            // entry ends the method with the ToHttpCall result.
            for (int i = PropertyMapped - 2; i >= 0; i--)
            {
                MongoQueryable? mn = ctx.ZoomIn() as MongoQueryable;
                if (mn == null)
                {
                    return PersonalInfo.ToHttpCall<NotFound>();
                }
                avoidNames.Add(mn.IListProperty);
            }

            // Both ends are included, so the array holds l - tmpTop + 1 nodes; with l 10 and
            // tmpTop 7, it gets four nodes, 7 to 10.
            int tmpTop = ctx.GetCredentials();
            ctx.WriteLabelList(l);

            NotFound[] ret = new NotFound[l - tmpTop + 1];
            for (int i = tmpTop; i <= l; i++)
            {
                NotFound af = ctx.Equality2(i);
                NativeType? nm = af as NativeType;
                // A NativeType goes through ModifyStack with the collected names; every other node
                // is copied with DefineParam.
                if (nm != null)
                {
                    ret[i - tmpTop] = nm.ModifyStack(avoidNames, names);
                }
                else
                {
                    ret[i - tmpTop] = af.DefineParam();
                }
            }

            return ret;
        }
    }
}
