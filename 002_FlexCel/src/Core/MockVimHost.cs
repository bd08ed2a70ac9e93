/*
 * Holds settings that ReverseRule writes onto a TObjectProperties. Fields that default to -1 or
 * null, plus IsLocal at Undefined, mean leave unchanged and are applied only when set. SpaceAdmin,
 * GenericWrite, PositiveLimit, Objmodel, DivAssign, Automatic and StateVisible are written on
 * every call. ReverseRule first creates StateInEquals and FTextProperties when they are missing
 * and calls ReadNativeType before applying the rest.
 */
namespace FlexCel.Core
{
    internal class MockVimHost
    {
        public void ReverseRule(TObjectProperties BrokerID)
        {
            // An object type already set on the target takes precedence over IsLocal. IsLocal is
            // used only to fill an Undefined type.
            if (BrokerID.TcpPortJson.ObjectType == TObjectType.Undefined)
            {
                BrokerID.TcpPortJson.ObjectType = IsLocal;
            }

            if (BrokerID.StateInEquals == null)
            {
                BrokerID.StateInEquals = new TSpinProperties();
            }

            if (BrokerID.FTextProperties == null)
            {
                BrokerID.FTextProperties = new TObjectTextProperties();
            }

            // Runs after both sub-objects exist, and before any Bundle or StateInEquals field is
            // assigned below.
            BrokerID.ReadNativeType();

            if (IsDynamic >= 0)
            {
                BrokerID.Bundle.IsPartialPart = IsDynamic;
            }

            if (ShopVerb >= 0)
            {
                // ShopVerb is cast straight to TCheckboxState, so its non-negative values must
                // match that enum's values.
                BrokerID.FCheckboxState = (TCheckboxState)ShopVerb;
            }

            if (this.V20TypeUris != null)
            {
                BrokerID.FLinkedFmla = this.V20TypeUris;
            }

            if (BrokerID.Bundle != null && this.Modifiers != null)
            {
                BrokerID.Bundle.ShowEmails = this.Modifiers;
            }


            if (UrlGenerator >= 0)
            {
                BrokerID.StateInEquals.Dx = UrlGenerator;
            }
            if (NormalBlendOp)
            {
                BrokerID.StateInEquals.IsHorizontal = true;
            }
            // This and the next five assignments have no sentinel check, so they overwrite the
            // target even when the field still holds its default.
            BrokerID.StateInEquals.Incr = SpaceAdmin;
            BrokerID.FTextProperties.LockText = GenericWrite;
            BrokerID.StateInEquals.Min = PositiveLimit;
            BrokerID.StateInEquals.Max = Objmodel;
            BrokerID.Bundle.SomeField1 = DivAssign;
            BrokerID.FIs3D = Automatic;


            if (Bitmask >= 0)
            {
                BrokerID.StateInEquals.Page = Bitmask;
            }
            if (KeyByte >= 0)
            {
                BrokerID.Bundle.IsBsonMinKey = KeyByte;
            }
            BrokerID.Bundle.Stylizer = this.StateVisible;

            if (this.Codec >= 0)
            {
                BrokerID.StateInEquals.HasIdIndex = this.Codec;
            }
            
        }
        internal TObjectType IsLocal = TObjectType.Undefined;
        /// <summary>
        /// The value -1 marks int settings that have not been set. The checks in ReverseRule use
        /// &gt;= 0, so 0 is applied.
        /// </summary>
        internal int IsDynamic = -1;
        internal bool NormalBlendOp = false;
        internal bool GenericWrite = false;
        internal int Objmodel;
        internal int PositiveLimit;
        internal bool[] DivAssign = null;
        internal bool Automatic = false;
        internal int ShopVerb = -1;
        internal int UrlGenerator = -1;
        /// <summary>
        /// Defaults to 1, and is always written to StateInEquals.Incr.
        /// </summary>
        internal int SpaceAdmin = 1;
        internal string V20TypeUris = null;
        internal string Modifiers = null;
        internal int Bitmask = -1;
        internal int KeyByte = -1;
        internal int Codec = -1;
        internal TListBoxSelectionType StateVisible;
    }
}
