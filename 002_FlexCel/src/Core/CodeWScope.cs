/*
 * Carries object settings and copies them onto a TObjectProperties in GetViewType. The bytes in
 * SendAs become a new TBlipFill with an uncompressed TBlip only when they are present. Otherwise
 * the target keeps the fill it already had.
 */
namespace FlexCel.Core
{
	internal class CodeWScope: TBaseImageProperties
	{
		internal byte[] SendAs;
		internal string HiddenForm;
		internal string Loaded;
		internal string DwExStyle;
		internal string OnMethod;
		internal string BlockType;

		internal bool Families;

		internal bool CurrentMember;
		internal bool CommandAction;
		internal bool StartX;
        public string AppDomainName;
        public TClientAnchor ReadOnlyS;

        internal void GetViewType(TObjectProperties HResult)
		{

			HResult.BlockElement = StartX;
			if (SendAs != null) HResult.CommandLookup = new TBlipFill(0, false, new TBlip(TBlipCompression.None, SendAs, null, Loaded), null, null);
			HResult.Lock = Families;
			HResult.DefaultSize = DefaultSize;
			HResult.Print = Print;
			HResult.Disabled = Disabled;
			HResult.Command1 = Command1;
			HResult.SomeProperty = SomeProperty;
			HResult.Prototype = Prototype;
			HResult.Macro = Macro;
			HResult.AltText = DwExStyle;
			HResult.FLinkedFmla = AppDomainName;

			// When the target has no Namespaces object, BlockType is dropped.
			if (HResult.Namespaces != null) HResult.Namespaces.CreatesType = BlockType;

            // ReadOnlyS replaces the anchor only when the target already has one, so a target with
            // no anchor stays without one.
            if (ReadOnlyS != null && HResult.Anchor != null) HResult.Anchor = ReadOnlyS;
		}
	}
}
