/*
 * A DockGroupItem carrying one integer. RelocateSymURL matches only another ProductTypeDto with
 * the same BaseDictionary, and GetClass copies that value along with both base values.
 */
namespace FlexCel.XlsAdapter;

internal class ProductTypeDto : DockGroupItem
{
    internal int BaseDictionary;

    public ProductTypeDto() : base(0,0)
    {
    }

    internal ProductTypeDto(int commonShPaths, int headerLength, int baseDictionary)
        :base(commonShPaths, headerLength)
    {
        BaseDictionary = baseDictionary;
    }

    public override bool RelocateSymURL(DockGroupItem other)
    {
        ProductTypeDto item = other as ProductTypeDto;
        if (item == null) return false;

        return BaseDictionary == item.BaseDictionary;

    }

    public override DockGroupItem GetClass()
    {
        return new ProductTypeDto(CommonShPaths, HeaderLength, BaseDictionary);
    }

   
}
