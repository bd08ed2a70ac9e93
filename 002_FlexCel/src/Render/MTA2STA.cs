/*
 * Holds the layout and drawing state of one item: a rectangle, a label, a width, line and outline
 * options, offset, position, anchor, two joins and a router. The constructor sets the first three
 * and defaults OutlineMode and SymType, and NoSemiColon1 returns a copy.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class MTA2STA
	{
		internal TUIRectangle Location;
		internal TDataLabel Label;
		internal double Width;
        internal bool Manual;
		internal ChartLineOptions LineOptions;
		internal Outline OutlineMode;
		internal AttrSlotSym SymType;
		internal double Offset;
		internal double Position;
		internal TPointF Anchor;
        internal TableJoin FirstJoin;
        internal TableJoin SecondJoin;
        internal TrieUriRouter Router;
		
		internal MTA2STA(TUIRectangle Location, TDataLabel Label, double Width)
		{
			this.Location = Location;
			this.Label = Label;
			this.Width = Width;
			OutlineMode = Outline.Forward;
			SymType = AttrSlotSym.UserUpdated;
		}
		public MTA2STA NoSemiColon1()
		{
			// MemberwiseClone copies fields shallowly, so Label and LineOptions are replaced by
			// their Clone results and Router by its SetMode result. Any other reference fields
			// stay shared with the original.
			MTA2STA Result = (MTA2STA) MemberwiseClone();
			if (Label != null) Result.Label = (TDataLabel)Label.Clone();
			if (LineOptions != null) Result.LineOptions = (ChartLineOptions)LineOptions.Clone();
            if (Router != null) Result.Router = Router.SetMode();
			return Result;
		}
	}
}
