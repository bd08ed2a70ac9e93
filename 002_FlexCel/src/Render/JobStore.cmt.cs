using System;


using FlexCel.Core;
#if (WPF)
using System.Windows;
#else
#endif

#if MONOTOUCH
using MonoTouch.Foundation;
using MonoTouch.UIKit;
#endif


namespace FlexCel.Render
{ 
    internal class JobStoreCMT
    {
        internal int LastPrepareId;
        internal int NFileSizeLow;
        internal int CorModule;
        internal int BehaviorIds;

        internal JobStoreCMT(int WrappedProxy, int AccessorFirst, int AutoCrop, int SourceColumn)
        {
            LastPrepareId = WrappedProxy;
            NFileSizeLow = AccessorFirst;
            CorModule = AutoCrop;
            BehaviorIds = SourceColumn;
        }

        internal int UpdateReserved(int IsOnce)
        {
            return Math.Min(NFileSizeLow, IsOnce - 1);
        }

        internal int GetSources(int Magenta)
        {
            return Math.Min(BehaviorIds, Magenta - 1);
        }

        internal int JoinStrings(int ConventionPack)
        {
            int to1 = UpdateReserved(ConventionPack);
            if (to1 >= LastPrepareId)
            {
                return to1 - LastPrepareId + 1;
            }
            return 0;
        }


        internal int RemoveItemRec(int NotMapped2)
        {
            int to1 = GetSources(NotMapped2);
            if (to1 >= CorModule)
            {
                return to1 - CorModule + 1;
            }
            return 0;
        }


    }
}
