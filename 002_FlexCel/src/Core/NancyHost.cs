/*
 * Copies a set of picture settings onto a TObjectProperties. Some values come from this class and
 * others from the base image properties.
 */
namespace FlexCel.Core
{
	#region usings

	using System;

	#endregion

    /// <summary>
	/// Represents combination of settings to use when creating a picture.
    /// </summary>
    internal class NancyHost: TBaseImageProperties
    {
        internal byte[] InitOnly;
        internal string WordLeft;
        internal string CLSCompliant;
        internal string VisualColumn;
        internal string AssetFilenames;
        internal string EmptyIndexMap;

        internal bool Arglist;
        internal bool BasicName;
        internal bool SspiHandle;
        internal bool ArrayTarget;

        public string ActionType;

        public TClientAnchor Started;


        /// <summary>
        /// The call only overwrites what it has data for. The image fill is replaced only when
        /// InitOnly holds bytes, and a null InitOnly leaves the target's existing fill untouched.
        /// </summary>
        internal void FindWord5(TObjectProperties CardText)
        {
            CardText.Initialized = ArrayTarget;

            if (this.InitOnly != null)
            {
                // The bytes go into an uncompressed TBlip, with CLSCompliant as its fourth
                // argument.
                CardText.TheOutputCache = new TBlipFill(0, false, new TBlip(TBlipCompression.None, InitOnly, null, CLSCompliant), null, null);
            }

            CardText.Lock = Arglist;
            CardText.DefaultSize = base.DefaultSize;
            CardText.Print = base.Print;
            CardText.Disabled = base.Disabled;

            CardText.BuildInfo = BuildInfo;
            CardText.VerticalRuler = base.VerticalRuler;
            CardText.DefaultFlags = base.DefaultFlags;
            CardText.Macro = base.Macro;

            CardText.AltText = VisualColumn;

            CardText.FLinkedFmla = this.ActionType;


            // Sealed is never created here; EmptyIndexMap is stored only on a target that already
            // has one.
            if (CardText.Sealed != null)
            {
                CardText.Sealed.Ancestors = this.EmptyIndexMap;
            }

            // The anchor is replaced only when the target already has one. A target with a null
            // Anchor stays without one even when Started is set.
            if (Started != null && CardText.Anchor != null)
            {
                CardText.Anchor = Started;
            }

        }

    }
}
