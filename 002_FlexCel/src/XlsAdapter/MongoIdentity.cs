/*
 * Pairs a DefaultModel with a TConditionalFormatColorList. SaveTaskAsync makes a copy that owns
 * its own list and colors, and Equals and GetHashCode use both parts.
 */
using FlexCel.Core;



#nullable disable
namespace FlexCel.XlsAdapter;

internal class MongoIdentity
{
    public DefaultModel BindName = new DefaultModel();
    public TConditionalFormatColorList TextBox = new TConditionalFormatColorList();

    public MongoIdentity SaveTaskAsync(CreateBug SubString)
    {
        // After the shallow clone, both fields are replaced so the copy shares neither the list
        // nor the colors with the original.
        MongoIdentity mongoIdentity = (MongoIdentity) MemberwiseClone();
        mongoIdentity.BindName = BindName.GetWorkItem(SubString);
        mongoIdentity.TextBox = TextBox.Clone();
        return mongoIdentity;
    }

    public override bool Equals(object TypeOfToken)
    {
        return TypeOfToken is MongoIdentity mongoIdentity && object.Equals((object) BindName, (object) mongoIdentity.BindName) && object.Equals((object) TextBox, (object) mongoIdentity.TextBox);
    }

    public override int GetHashCode()
    {
        return Genders.StaticMembers(BindName.GetHashCode(), TextBox.GetHashCode());
    }
}
