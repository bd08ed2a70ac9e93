#if (WPF)
using FlexCel.Render;
using System.Windows;
#endif

namespace FlexCel.Pdf
{
	internal class CrudReport
	{
		public SearchAddress InjectNodes;

	    public bool HexToBytes(ushort glyph, ushort lookupFlags)
	    {
		    if (InjectNodes == null)
		    {
				return false;
		    }
		    switch ((MainForm) InjectNodes.TryGetValues(glyph))
		    {
		        case MainForm.BaseMethod: 
		            return false;

				case MainForm.Notebooks:
					return (lookupFlags & 2) != 0;

                case MainForm.AwaitingEtx:
		           return (lookupFlags & 4) != 0;

                case MainForm.CommandApprove:
		            return (lookupFlags & 8) != 0;

                case MainForm.InstanceFields:
		            return false;

		        default:
		            return false;
		    }
	    }

		internal bool Uncache(ushort glyph)
		{
			if (InjectNodes == null)
			{
				return false;
			}
			return InjectNodes.TryGetValues(glyph) == 3;
		}
	}
}
