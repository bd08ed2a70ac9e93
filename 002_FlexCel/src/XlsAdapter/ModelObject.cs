/*
 * Holds an icon-set conditional format rule in internal form: a DefaultModel of threshold entries,
 * the icon set, optional custom icons and two flags. GetCheckSum reads a TConditionalFormatDef
 * into this form, and ValueOr writes it back into a TConditionalIconSetRule. ReferenceLocal copies
 * the rule with its own list and icon array. GetCheckSum inserts a leading Percent entry before
 * the definition's values, and ValueOr starts writing at index 1, so that inserted entry is not
 * written back.
 */
using System;
using FlexCel.Core;



#nullable disable
namespace FlexCel.XlsAdapter;

internal class ModelObject
{
    public DefaultModel TheDictionary;
    public TCondFmtIconSet BasePriority;
    public TConditionalFormatCustomIconDef[] AddHandlerRole;
    public bool Successors;
    public bool ClientSecret;

    public ModelObject() => TheDictionary = new DefaultModel();

    /// <summary>
    /// True only when at least one custom icon is present; a null array and an empty array both
    /// count as none.
    /// </summary>
    public bool Discount => AddHandlerRole != null && AddHandlerRole.Length != 0;

    public ModelObject ReferenceLocal(CreateBug CurrentContent)
    {
        // MemberwiseClone copies the flags and the icon set. The list and the array are replaced
        // next so the copy does not share them with this instance.
        ModelObject modelObject = (ModelObject) MemberwiseClone();
        modelObject.TheDictionary = TheDictionary.GetWorkItem(CurrentContent);
        if (AddHandlerRole != null)
        {
            modelObject.AddHandlerRole = new TConditionalFormatCustomIconDef[AddHandlerRole.Length];
            Array.Copy((Array) AddHandlerRole, (Array) modelObject.AddHandlerRole, AddHandlerRole.Length);
        }
        return modelObject;
    }

    public override bool Equals(object PrimaryKeySql)
    {
        // Compares the threshold list, the icon set and both flags; custom icons take no part,
        // which matches the fields GetHashCode mixes.
        if (!(PrimaryKeySql is ModelObject modelObject) || !modelObject.TheDictionary.Equals(TheDictionary) || modelObject.BasePriority != BasePriority || modelObject.Successors != Successors || modelObject.ClientSecret != ClientSecret)
            return false;
        return true;
    }

    public override int GetHashCode()
    {
        int num1 = Successors ? 1 : 0;
        int num2 = ClientSecret ? 1 : 0;
        return Genders.ReadAndResolve(TheDictionary.GetHashCode(), (int)BasePriority, num1, num2);
    }

    internal bool CreateMarker()
    {
        for (int index = 0; index < TheDictionary.RemovalLength; ++index)
        {
            // Returns true as soon as any entry has UNSAFE set; an empty list gives false.
            if (TheDictionary[index].UNSAFE)
                return true;
        }
        return false;
    }

    internal TConditionalIconSetRule ValueOr(ShellService ErrorCode, TConditionalIconSetRule TheItems)
    {
        TConditionalFormatDefIconSet formatDef = TheItems.FormatDef;
        // Index 1 skips the leading entry that GetCheckSum inserted. The null-conditional call
        // leaves the target values untouched when there is no list.
        TheDictionary?.AddWidget(ErrorCode, formatDef.Values, 1);
        formatDef.IconSet = BasePriority;
        if (AddHandlerRole != null)
        {
            // A fresh array is made, so the written rule does not share its icons with this
            // instance.
            formatDef.CustomIcons = new TConditionalFormatCustomIconDef[AddHandlerRole.Length];
            Array.Copy((Array) AddHandlerRole, (Array) formatDef.CustomIcons, AddHandlerRole.Length);
        }
        formatDef.Reverse = Successors;
        formatDef.ShowValues = ClientSecret;
        return TheItems;
    }

    internal static ModelObject GetCheckSum(ExcelFile JoinVariable, TConditionalFormatDef AuthType)
    {
        ModelObject checkSum = new ModelObject();
        // Any definition that is not an icon set yields a rule with an empty list and default
        // field values.
        if (!(AuthType is TConditionalFormatDefIconSet formatDefIconSet))
            return checkSum;
        checkSum.TheDictionary.ResolveFile(new HandlerImpl(true, TCfvoType.Percent, new BaseClass(new CheckIdWindow[] { new ErrorPipeline(0) }), false));
        // False appends, so the definition's values follow the inserted leading entry.
        checkSum.TheDictionary.IgnoreResponse(JoinVariable, formatDefIconSet.Values, false);
        checkSum.BasePriority = formatDefIconSet.IconSet;
        if (formatDefIconSet.CustomIcons != null)
        {
            checkSum.AddHandlerRole = new TConditionalFormatCustomIconDef[formatDefIconSet.CustomIcons.Length];
            Array.Copy((Array) formatDefIconSet.CustomIcons, (Array) checkSum.AddHandlerRole, formatDefIconSet.CustomIcons.Length);
        }
        checkSum.Successors = formatDefIconSet.Reverse;
        checkSum.ClientSecret = formatDefIconSet.ShowValues;
        return checkSum;
    }

    internal void MinusTest(UsageProcessor Remaining)
    {
        if (TheDictionary == null)
            return;
        for (int index = 0; index < TheDictionary.RemovalLength; ++index)
        {
            // Each entry with a DomainLength passes it to Channel.PrintByteArray together with
            // Remaining; entries without one are skipped.
            if (TheDictionary[index].DomainLength != null)
                Channel.PrintByteArray(TheDictionary[index].DomainLength, Remaining);
        }
    }
}
