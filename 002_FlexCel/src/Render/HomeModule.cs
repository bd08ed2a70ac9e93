/*
 * A plain list of General items with no members of its own; ToolBoxPad creates one and exposes it
 * as Locations.
 */
using System; using System.Collections.Generic; using System.Text; using System.IO; using FlexCel.Core; using System.Reflection; using System.Drawing;using System.Drawing.Drawing2D; using System.Linq; using System.Linq.Expressions; using System.Diagnostics; using System.Drawing.Imaging; using System.Runtime.InteropServices; namespace FlexCel.Render { 
		internal class HomeModule : List<General>
		{
		}
}
