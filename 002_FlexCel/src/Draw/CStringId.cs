/*
 * Converts between a FlexCel colour blend and two parallel arrays: packed Android colour ints in
 * SignRequest and stop positions in FieldOffset. GetSearchPath fills a two-stop gradient at
 * positions 0 and 1, NotEncoded copies any blend, and ToHashSet rebuilds a blend from the arrays.
 */
using FlexCel.Core;

using Android.Graphics;

namespace FlexCel.Draw
{
	internal struct  CStringId
	{
		public int[] SignRequest;
		public float[] FieldOffset;
		public void GetSearchPath(TUIColor SwitchSections, TUIColor Converted)
		{
			FieldOffset = new float[2];
			FieldOffset[0]=0;
			FieldOffset[1]=1;
				
			SignRequest = new int[2];
            SignRequest[0] = (int)(Android.Graphics.Color)SwitchSections;
            SignRequest[1] = (int)(Android.Graphics.Color)Converted;
		}
		public TUIColorBlend ToHashSet()
		{

			// The blend gets one stop per offset, so SignRequest must be at least as long as
			// FieldOffset.
			TUIColorBlend c=new TUIColorBlend(FieldOffset.Length);
			for (int i=0; i<c.Count;i++)
			{
			 	c[i]=new TUIGradientStop(FieldOffset[i], (TUIColor)new Android.Graphics.Color(SignRequest[i]));
			}
			
			return c;
			
		}
		
        public void NotEncoded(TUIColorBlend IsStartTag)
		{
            FieldOffset = new float[IsStartTag.Count];
            SignRequest = new int[IsStartTag.Count];

            for (int i=0; i<IsStartTag.Count;i++)
            {
                SignRequest[i] = (int)(Android.Graphics.Color)IsStartTag[i].Color;
                FieldOffset[i] = (float)IsStartTag[i].Position;
            }
		}
	}
}
