using System.Collections.Generic;
using FlexCel.Core;

#if FULLYMANAGED
using System.Drawing.Drawing2D;
#else
#endif


namespace FlexCel.Render
{
	#region ShadowInfo
	internal class SpriteImages
	{
       internal TRichString rs;
       internal bool AutoRowHeight;
	internal double ExtraWidth;
	internal double CurrentPrivateText;
       internal TAdaptativeFormats af;

       internal SpriteImages(TRichString rs, bool AutoRowHeight, double ExtraWidth, double ScopeCompleted, TAdaptativeFormats af)
       {
          this.rs = rs;
          this.AutoRowHeight = AutoRowHeight;
		this.ExtraWidth = ExtraWidth;
		this.CurrentPrivateText = ScopeCompleted;
          this.af = af;
       }
    }
	#endregion

	internal class Unsafe: List<SpriteImages>
    {
        public Unsafe()
        {
        }
    }

	internal class TreeTraversal: List<double>
    {
        public TreeTraversal()
        {
        }
    }

	internal class AssignHash: Dictionary<long, TXlsCellRange>
	{
		internal AssignHash()
		{
		}

	}



}
