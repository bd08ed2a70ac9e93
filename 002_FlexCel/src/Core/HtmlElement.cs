/*
 * Collects shape settings and applies them to a TObjectProperties in IsAssignable, handing the
 * image and object details to Connected and FieldState. Codec, fixed at construction, decides
 * whether five more text and flag fields are copied.
 */
namespace FlexCel.Core
{
    internal class HtmlElement
    {
        public readonly bool Codec;

        public int NewElements;

        public AadGroupMember ErrVar;

        public string LockedValue;
        public string IsVirtualCall;
        public string MaxDaysInMonth;
        public string PropertyMap;
        public bool Comments;
        public bool ImageDesc;

        public Connected Mulliken;

        public FieldState Parse32; //If this is null, we will assume the image is a picture.

        public HtmlElement(bool Servers)
        {
            Codec = Servers;
        }

        /// <summary>
        /// The name is set first, then Connected's values, then FieldState's. An empty LockedValue
        /// leaves the existing name in place.
        /// </summary>
        internal void IsAssignable(TObjectProperties ParseUseMaster)
        {
            if (!string.IsNullOrEmpty(LockedValue)) ParseUseMaster.ShapeName = LockedValue;

            if (Mulliken != null) Mulliken.NestedArray(ParseUseMaster);

            if (Parse32 != null)
                Parse32.AddConstructor(ParseUseMaster);
            else
            {
                // Without a FieldState the object becomes a picture, but only an Undefined type is
                // changed, so a type set earlier is kept.
                if (ParseUseMaster.BindingMap.ObjectType == TObjectType.Undefined)
                    ParseUseMaster.BindingMap.ObjectType = TObjectType.Picture;
            }

            // When Codec is true, these fields keep whatever the target already had.
            if (!Codec)
            {
                ParseUseMaster.NonceLock = IsVirtualCall;
                ParseUseMaster.LuisActions = MaxDaysInMonth;
                ParseUseMaster.AbsoluteRadio = PropertyMap;
                ParseUseMaster.ParseLock = Comments;
                ParseUseMaster.UserStreamAcl = ImageDesc;
            }
        }
    }
}
