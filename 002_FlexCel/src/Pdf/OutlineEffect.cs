#if MONOTOUCH
using MonoTouch.Foundation;
using System.Drawing;
#elif ANDROID
using Graphics=Android.Graphics;
#else
using System.Drawing;
#endif

namespace FlexCel.Pdf
{
    internal class OutlineEffect
    {
        private GrantTypes[] GroupIncrease;

        public int NewEndDate
        {
            get
            {
                if (GroupIncrease == null) return 0;
                return GroupIncrease.Length;
            }
        }

        #region Private Methods

        internal void OnEnter1(int RootElement)
        {
            GroupIncrease = new GrantTypes[RootElement];

            for (int i = 0; i < RootElement; i++)
            {
                GroupIncrease[i] = new GrantTypes();
            }

        }

        #endregion

        public GrantTypes this[int IsoDateLocal]
        {
            get { return GroupIncrease[IsoDateLocal]; }
        }

        public ushort[] TestClassMap(NodeList CurrentBlock)
        {
            for (int i = 0; i < NewEndDate; i++)
            {
                if (GroupIncrease[i].HasNothing == (uint)CurrentBlock) return GroupIncrease[i].Coeff;
            }
            return null;
        }
    }
}
