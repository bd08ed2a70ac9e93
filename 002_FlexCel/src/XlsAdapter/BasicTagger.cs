/*
 * Holds the settings of an icon-set conditional format: a value list in Pseudo, the icon set in
 * AlphaLower, optional custom icons in IteratorScopes, and the reverse and show-values flags.
 * OnRowDeleted reads them from a TConditionalFormatDefIconSet. UnaryOperator writes them back into
 * a rule's FormatDef. GetIncrement makes a copy that has its own custom icon array and a Pseudo
 * taken from StartUndoGroup.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	internal class BasicTagger
	{
		public IsPartial Pseudo;
		public TCondFmtIconSet AlphaLower;
		public TConditionalFormatCustomIconDef[] IteratorScopes;
		public bool ReqParms;
		public bool ElementResult;

		public BasicTagger()
		{
			Pseudo = new IsPartial();
		}

		/// <summary>
		/// True only when the custom icon array exists and has at least one item, so null and
		/// zero-length arrays both count as no custom icons.
		/// </summary>
		public bool IsObjectId
		{
			get
			{
                return IteratorScopes != null && IteratorScopes.Length > 0;
			}
		}

		public BasicTagger GetIncrement(FooLayout Logging)
		{
			// MemberwiseClone copies references, so the icon array is copied separately below to
			// keep the clone from sharing it with this instance.
			BasicTagger Result = (BasicTagger)MemberwiseClone();
			Result.Pseudo = Pseudo.StartUndoGroup(Logging);
			if (IteratorScopes != null)
			{
				Result.IteratorScopes = new TConditionalFormatCustomIconDef[IteratorScopes.Length];
				Array.Copy(IteratorScopes, Result.IteratorScopes, IteratorScopes.Length);
			}

			return Result;
		}

		public override bool Equals(object UniqueID)
		{
			// Compares against an icon-set format definition, not another BasicTagger, so any
			// other object, including null, gives false; custom icons are not compared.
			TConditionalFormatDefIconSet idef = UniqueID as TConditionalFormatDefIconSet;
			if (idef == null) return false;

			if (!idef.Values.Equals(Pseudo)) return false;

			if (idef.IconSet != AlphaLower) return false;
			if (idef.Reverse != ReqParms) return false;
			if (idef.ShowValues != ElementResult) return false;

			return true;
		}

		public override int GetHashCode()
		{
			// The flags become 0 or 1 and are combined with Pseudo's hash and the icon set number,
			// the same fields Equals checks.
			int rev = ReqParms ? 1 : 0;
			int showv = ElementResult ? 1 : 0;

			return FlexCel.Core.ArrayMapper.ParseJoin(Pseudo.GetHashCode(), (int)AlphaLower, rev, showv);
		}


        internal bool RequestGC()
        {
            // IsShuttingDown is the entry count; the first entry with Dictionary set returns true,
            // and no entries gives false.
            for (int i = 0; i < Pseudo.IsShuttingDown; i++)
            {
                if (Pseudo[i].Dictionary) return true;
            }
            return false;
        }

        internal TConditionalIconSetRule UnaryOperator(MimeTypeList FormatProvider, TConditionalIconSetRule Boolean2)
        {
            TConditionalFormatDefIconSet idef = Boolean2.FormatDef;

            // Custom icons in idef are left untouched when IteratorScopes is null.
            if (Pseudo != null) Pseudo.GetComment(FormatProvider, idef.Values, 1);
            idef.IconSet = AlphaLower;
            if (IteratorScopes != null)
            {
                idef.CustomIcons = new TConditionalFormatCustomIconDef[IteratorScopes.Length];
                Array.Copy(IteratorScopes, idef.CustomIcons, IteratorScopes.Length);
            }
            idef.Reverse = ReqParms;
            idef.ShowValues = ElementResult;

            // The same rule object comes back, changed in place.
            return Boolean2;
        }

        internal static BasicTagger OnRowDeleted(ExcelFile MemberProvider, TConditionalFormatDef Yellow)
        {
            BasicTagger Result = new BasicTagger();

            TConditionalFormatDefIconSet idef = Yellow as TConditionalFormatDefIconSet;
            // Any definition that is not an icon set yields a freshly constructed tagger.
            if (idef == null) return Result;

            // A Percent-type segment built on zero is passed to OneWayToSource before
            // CollectionName loads idef.Values.
            Result.Pseudo.OneWayToSource(new FlexCel.Core.SimpleSegment(true, TCfvoType.Percent, new EventBus(new SsaVariable(0)), false));
            Result.Pseudo.CollectionName(MemberProvider, idef.Values, false);
            Result.AlphaLower = idef.IconSet;
            if (idef.CustomIcons != null)
            {
                Result.IteratorScopes = new TConditionalFormatCustomIconDef[idef.CustomIcons.Length];
                Array.Copy(idef.CustomIcons, Result.IteratorScopes, idef.CustomIcons.Length);
            }
            Result.ReqParms = idef.Reverse;
            Result.ElementResult = idef.ShowValues;

            return Result;
        }

        internal void AddBorder(ProxyBehavior ConstantValue)
        {
            // Entries with a null SEMICOLON are skipped; each other one goes to
            // FooInputModel.IsSubtypeOf with ConstantValue.
            if (Pseudo == null) return;

            for (int i = 0; i < Pseudo.IsShuttingDown; i++)
            {
                if (Pseudo[i].SEMICOLON != null)
                    FooInputModel.IsSubtypeOf(Pseudo[i].SEMICOLON, ConstantValue);
            }
        }
    }
}
