#if(WPF)			 
namespace FlexCel.Render
#elif (SILVERLIGHT)	
namespace FlexCel.SilverlightRender
#elif (GTK)
namespace FlexCel.Gtk
#elif (MONOMAC)
namespace FlexCel.Mac
#else

using System.Drawing.Text;
using System.Drawing.Drawing2D;


namespace FlexCel.Draw
#endif
{
	
}
