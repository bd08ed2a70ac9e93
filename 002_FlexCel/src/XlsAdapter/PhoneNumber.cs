/*
 * Holds the colors and value settings of a color-scale conditional format in a MasterWithList.
 * ContainsAll fills it from a TConditionalFormatDefColorScale. TestGroupJoin makes a copy whose
 * LocalBinding comes from BasicDefault, and GetElementName writes the stored values and colors
 * back into a rule's format definition.
 */
using System;
using System.Linq;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Represent a ConditionalFormat with ColorScale format. 
    /// </summary>
    internal class PhoneNumber
    {
        public MasterWithList LocalBinding;
        public PhoneNumber()
        {
            LocalBinding = new MasterWithList();
        }

        //Factory to create from FlexCel ConditionalFormat.
        internal static PhoneNumber ContainsAll(ExcelFile Workbook, TConditionalFormatDef FormatDef)
        {
            PhoneNumber Result = new PhoneNumber();

            TConditionalFormatDefColorScale cf = FormatDef as TConditionalFormatDefColorScale;
            if (cf == null) return Result;

            Result.LocalBinding.DefaultEnv.CopyFrom(cf.ValuesAndColors.Colors);
            Result.LocalBinding.ResolvedEvents.RepeatNoMagic(Workbook, cf.ValuesAndColors.Values, true);
            return Result;
        }

        #region Transformations

        public PhoneNumber TestGroupJoin(AdHocHandler Handler)
        {
            // MemberwiseClone copies the LocalBinding reference, which is replaced at once by the
            // result of BasicDefault.
            PhoneNumber Result = (PhoneNumber)MemberwiseClone();

            Result.LocalBinding = LocalBinding.BasicDefault(Handler);

            return Result;
        }
        #endregion

        /// <summary>
        /// Equality depends only on LocalBinding; GetHashCode hashes that same field, so the two
        /// stay consistent.
        /// </summary>
        public override bool Equals(object obj)
        {
            PhoneNumber Other = obj as PhoneNumber;
            if (Other == null) return false;

            if (!Other.LocalBinding.Equals(LocalBinding)) return false;

            return true;
        }

        public override int GetHashCode()
        {
            return Sorted.AddEntries(new int[] { LocalBinding.GetHashCode() });
        }

        /// <summary>
        /// Returns true as soon as any of the first TextMarkers entries in ResolvedEvents has
        /// RightPadding set.
        /// </summary>
        internal bool CanProcess4()
        {
            for (int i = 0; i < LocalBinding.ResolvedEvents.TextMarkers; i++)
            {
                if (LocalBinding.ResolvedEvents[i].RightPadding) return true;
            }
            return false;
        }

        /// <summary>
        /// Changes the rule's own format definition in place and returns the same Rule object.
        /// </summary>
        internal TConditionalColorScaleRule GetElementName(ThingTwo Context, TConditionalColorScaleRule Rule)
        {
            TConditionalFormatDefColorScale cf = Rule.FormatDef;

            if (LocalBinding != null && LocalBinding.ResolvedEvents != null)
            {
                LocalBinding.ResolvedEvents.Unload(Context, cf.ValuesAndColors.Values, 0);
            }

            cf.ValuesAndColors.Colors.CopyFrom(LocalBinding.DefaultEnv);
            return Rule;
        }

        /// <summary>
        /// Passes each non-null Level3 of ResolvedEvents to FieldExpr.PutPage with Target; it does
        /// nothing when there is no binding or no ResolvedEvents.
        /// </summary>
        internal void SaveNewValue(BsonDouble Target)
        {
            if (LocalBinding == null || LocalBinding.ResolvedEvents == null) return;

            for (int i = 0; i < LocalBinding.ResolvedEvents.TextMarkers; i++)
            {
                if (LocalBinding.ResolvedEvents[i].Level3 != null)
                {
                    FieldExpr.PutPage(LocalBinding.ResolvedEvents[i].Level3, Target);
                }
            }

        }
    }
}
