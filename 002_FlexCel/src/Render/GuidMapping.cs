/*
 * Keeps an array of TypeSearchMode values for each long key that NullAccessor.EvenPow builds from
 * two ints. SendPhone appends one value under a key, and VariadicArgs3d reads back a rectangular
 * block of keys at once.
 */
#region Using directives

using System;
using System.Collections.Generic;
using FlexCel.Core;

#endregion

namespace FlexCel.Render
{
	internal class GuidMapping: Dictionary<long, TypeSearchMode[]>
	{
        /// <summary>
        /// Each append allocates a new array one longer and copies the old one into it, so values
        /// keep insertion order and duplicates are kept; the stored array is replaced, not grown in
        /// place.
        /// </summary>
        public void SendPhone(int FolderSize, int RotateCCW,  TypeSearchMode LockStatistics)
        {
            long Phone = NullAccessor.EvenPow(FolderSize, RotateCCW);
            TypeSearchMode[] Params;

            bool Found = TryGetValue(Phone, out Params);

            if (Found)
            {
                var NewParams = new TypeSearchMode[Params.Length + 1];
                Array.Copy(Params, 0, NewParams, 0, Params.Length);
                NewParams[Params.Length] = LockStatistics;
                Params = NewParams;
            }
            else
            {
                Params = new TypeSearchMode[1];
                Params[0] = LockStatistics;
            }

            this[Phone] = Params;
        }

        /// <summary>
        /// Probes every key offset from (IsUnrealized, CurrentHealth) by 0..MoveLayerUp-1 and
        /// 0..Altitude-1, so a 2 by 3 block probes six keys. The result array is created only on
        /// the first hit, so with no hits it stays null and the method returns false; slots without
        /// entries stay null.
        /// </summary>
        public bool  VariadicArgs3d(int IsUnrealized, int CurrentHealth,  int MoveLayerUp, int Altitude, out TypeSearchMode[,][] MatchIndex)
        {
            MatchIndex = null;
            for (int BlurEditor = 0; BlurEditor < MoveLayerUp; BlurEditor++)
            {
                for (int IsSingular = 0; IsSingular < Altitude; IsSingular++)
                {
                    TypeSearchMode[] Params;
                    if (TryGetValue(NullAccessor.EvenPow(IsUnrealized + BlurEditor, CurrentHealth + IsSingular), out Params))
                    {
                        if (MatchIndex == null)
							MatchIndex = new TypeSearchMode[MoveLayerUp, Altitude][];
                        MatchIndex[BlurEditor, IsSingular] = Params;
                    }
                }
            }
            return (MatchIndex != null);
        }
    }
}
