/*
 * Two sets of settings are copied onto a TObjectProperties. BsonString carries image and general
 * object options, and TrieNode carries control options such as spinner limits, checkbox state and
 * list selection. LockQueueInfo.ForAllSettings calls MergeOrigins before DefineMethods, so
 * TrieNode can overwrite FLinkedFmla and OpenTime.
 */
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
    internal class BsonString : TBaseImageProperties
    {
        internal byte[] NotPublic;
        internal string Proxy;
        internal string StoredAclKey;
        internal string DbName;

        internal string InternalError;
        internal string MessageElement;
        internal bool CheckStates;
        internal bool ContentLoaded;
        internal bool NewBsonBoolean;
        internal bool NullType;
        public string SearchTexts;
        public TClientAnchor CommandList;

        /// <summary>
        /// Flags and alt text are assigned every time, so null or false here clears the target's
        /// values; an image fill is built only when NotPublic holds bytes, with no compression,
        /// passing StoredAclKey alongside them.
        /// </summary>
        internal void MergeOrigins(TObjectProperties UserInfo)
        {
            UserInfo.BuiltInEmail = NullType;

            if (NotPublic != null)
            {
                UserInfo.EnvVarKey = new TBlipFill(0, false, new TBlip(TBlipCompression.None, NotPublic, (string)null, StoredAclKey), null, null);
            }            

            UserInfo.Lock = CheckStates;
            // DefaultSize through Macro come from the inherited TBaseImageProperties.
            UserInfo.DefaultSize = DefaultSize;
            UserInfo.Print = Print;
            UserInfo.Disabled = Disabled;
            UserInfo.HasCreatorMaps = HasCreatorMaps;
            UserInfo.RightMost = RightMost;
            UserInfo.FixedValue = FixedValue;
            UserInfo.Macro = Macro;


            UserInfo.AltText = DbName;

            UserInfo.FLinkedFmla = SearchTexts;

            // OpenTime is set only when the target already has a Connected object; none is created
            // here.
            if (UserInfo.Connected != null) UserInfo.Connected.OpenTime = MessageElement;

            // The anchor is replaced only when both are non-null, so a target without an anchor
            // keeps none.
            if (CommandList != null && UserInfo.Anchor != null) UserInfo.Anchor = CommandList;
        }
    }

    internal class TrieNode
    {
        /// <summary>
        /// Type given to a target whose type is still Undefined.
        /// </summary>
        internal TObjectType Orderer = TObjectType.Undefined;

        /// <summary>
        /// Fields defaulting to -1 are optional: DefineMethods copies them only when they are 0 or
        /// more.
        /// </summary>
        internal int PromptNow = -1;

        internal int CodeReplacer = -1;

        internal int TheRawUrl = -1;
        /// <summary>
        /// Starts at 1 and is always copied into Incr.
        /// </summary>
        internal int Brfalse = 1;

        internal int Lifetime = -1;

        internal int VariableName = -1;
        internal int LineDown = -1;

        internal bool HandleSize;
        internal bool TestContainer; //LockedText
        internal int ProperName;
        internal int NotInheritable;
        internal bool[] Stringifier;
        internal bool PropertyAccess; //Flat3D

        internal string WordUtilRaw;

        internal string NavigateTo;

        internal TListBoxSelectionType InnerObjects;

        /// <summary>
        /// Creates the spin and text property objects when missing and calls SetRowCells before the
        /// writes below that use Connected.
        /// </summary>
        public void DefineMethods(TObjectProperties UseXmlEncoding)
        {
            if (UseXmlEncoding.NotInScriipt.ObjectType == TObjectType.Undefined)
                UseXmlEncoding.NotInScriipt.ObjectType = Orderer;

            if (UseXmlEncoding.AddedReturns == null) UseXmlEncoding.AddedReturns = new TSpinProperties();
            if (UseXmlEncoding.FTextProperties == null) UseXmlEncoding.FTextProperties = new TObjectTextProperties();

            UseXmlEncoding.SetRowCells();

            if (PromptNow >= 0) UseXmlEncoding.Connected.IsOver9000 = PromptNow;
            if (CodeReplacer >= 0) UseXmlEncoding.FCheckboxState = (TCheckboxState)CodeReplacer;
            if (WordUtilRaw != null) UseXmlEncoding.FLinkedFmla = WordUtilRaw;
            if (UseXmlEncoding.Connected != null && NavigateTo != null) UseXmlEncoding.Connected.OpenTime = NavigateTo;
            if (TheRawUrl >= 0) UseXmlEncoding.AddedReturns.Dx = TheRawUrl;


            // HandleSize can only turn IsHorizontal on; false leaves the existing value.
            if (HandleSize) UseXmlEncoding.AddedReturns.IsHorizontal = true;
            UseXmlEncoding.AddedReturns.Incr = Brfalse;
            UseXmlEncoding.FTextProperties.LockText = TestContainer;
            // Min, Max, LockText, Referer, Is3D and the selection type are copied every time, so
            // defaults such as 0, false or null overwrite earlier values.
            UseXmlEncoding.AddedReturns.Min = NotInheritable;
            UseXmlEncoding.AddedReturns.Max = ProperName;
            UseXmlEncoding.Connected.Referer = Stringifier;
            UseXmlEncoding.FIs3D = PropertyAccess;

            if (Lifetime >= 0) UseXmlEncoding.AddedReturns.Page = Lifetime;
            if (VariableName >= 0) UseXmlEncoding.Connected.SwitchToken = VariableName;

            UseXmlEncoding.Connected.NewEventStatus = InnerObjects;
            if (LineDown >= 0) UseXmlEncoding.AddedReturns.IteratorBody = LineDown;
        }
    }
}
