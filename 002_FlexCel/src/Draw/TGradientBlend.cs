/*
 * Holds a gradient as two parallel arrays, one position and one color per stop, and converts it to
 * and from a TUIColorBlend by copying stop by stop in index order.
 */
using FlexCel.Core;

namespace FlexCel.Draw
{
    internal struct TGradientBlend
    {
        public TUIColor[] Colors;
        public float[] Positions;

        public void Init(TUIColor color1, TUIColor color2)
        {
            Positions = new float[2];
            Positions[0] = 0f;
            Positions[1] = 1f;
            Colors = new TUIColor[2];
            Colors[0] = color1;
            Colors[1] = color2;
        }

        public TUIColorBlend ToColorBlend()
        {
            // The stop count comes from Positions, so Colors must have at least as many entries;
            // after Init there are two stops, color1 at 0 and color2 at 1.
            TUIColorBlend Local_Result = new TUIColorBlend(Positions.Length);
            for (int i = 0; i < Local_Result.Count; i++)
            {
                Local_Result[i] = new TUIGradientStop(Positions[i], Colors[i]);
            }
            return Local_Result;
        }

        public void LoadFrom(TUIColorBlend blend)
        {
            Positions = new float[blend.Count];
            Colors = new TUIColor[blend.Count];
            for (int i = 0; i < blend.Count; i++)
            {
                Colors[i] = blend[i].Color;
                Positions[i] = (float)blend[i].Position;
            }
        }
    }
}
