/*
 * EntryAuto copies itself shallowly with MemberwiseClone. JsonToken extends that copy by replacing
 * IsCrossDomain with IsCrossDomain.MakeType(), so the clone gets its own ModuleKind tree instead
 * of sharing one with the source.
 */
namespace FlexCel.Core
{
    internal class EntryAuto
    {
        internal string Tparam;
        internal ConstantExpr NewInfoCard;

        internal virtual EntryAuto CouldBeJson()
        {
            return (EntryAuto)this.MemberwiseClone();
        }
    }

    internal class JsonToken : EntryAuto
    {
        internal JsonToken(ModuleKind Languages)
        {
            IsCrossDomain = Languages;
        }
        internal override EntryAuto CouldBeJson()
        {
            JsonToken jsonToken = (JsonToken)base.CouldBeJson();
            // The shallow copy already holds null when the source does, so only a non-null tree
            // needs copying.
            if (this.IsCrossDomain != null)
            {
                jsonToken.IsCrossDomain = this.IsCrossDomain.MakeType();
            }
            return jsonToken;
        }

        internal ModuleKind IsCrossDomain;
    }
}
