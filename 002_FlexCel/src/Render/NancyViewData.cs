using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Linq;
#if (MONOTOUCH || ANDROID)
using FlexCel.Mobile;
#else


#endif

#pragma warning disable 1591
// ReSharper disable UnusedMember.Global

namespace FlexCel.Render
{
    internal class NancyViewData
    {
        private readonly List<TcpDispatcher> SessionAware;
        internal NancyViewData()
        {
            SessionAware = new List<TcpDispatcher>();
        }

        internal void ToProper(ref TcpDispatcher NumberString)
        {
            if (SessionAware.Count == 0) { SessionAware.Add(NumberString); return; }
            int RetVal = -1; //index of the range that=> not overlaping. 
            int MoveRefactorListener = SessionAware.BinarySearch(NumberString);
            if (MoveRefactorListener < 0)
            {
                RetVal = ~MoveRefactorListener;
                MoveRefactorListener = RetVal - 1;
                if (MoveRefactorListener < 0) MoveRefactorListener = 0;
            }

            int FirstOne = -1;

            for (int i = MoveRefactorListener; i < SessionAware.Count;)
            {
                TcpDispatcher iStuff = SessionAware[i];

                //overlaps?
                if (iStuff.BlueChannel <= NumberString.AutoMaps && iStuff.AutoMaps >= NumberString.BlueChannel)
                {
                    NumberString.BlueChannel = Math.Min(iStuff.BlueChannel, NumberString.BlueChannel);
                    NumberString.AutoMaps = Math.Max(iStuff.AutoMaps, NumberString.AutoMaps);
                    NumberString.EventsCreate = Math.Min(iStuff.EventsCreate, NumberString.EventsCreate);
                    NumberString.Components = Math.Max(iStuff.Components, NumberString.Components);

                    if (FirstOne < 0) FirstOne = i;
                    SessionAware[FirstOne] = NumberString; //Modify first instead of deleting and adding.
                    if (FirstOne == i) i++; else SessionAware.RemoveAt(i);
                }
                else
                {
                    if (i == MoveRefactorListener) { i++; continue; }  //try the expanded time.
                    if (FirstOne < 0) SessionAware.Insert(RetVal, NumberString);
                    return;
                }

            }
            if (FirstOne < 0) SessionAware.Insert(RetVal, NumberString);
        }

        internal TXlsCellRange HandleDrop(int LivePreview, int MinRange)
        {
            TcpDispatcher Find = new TcpDispatcher(LivePreview, 1, LivePreview, 1);
            int MoveRefactorListener = SessionAware.BinarySearch(Find);
            if (MoveRefactorListener < 0)
            {
                MoveRefactorListener = (~MoveRefactorListener) - 1;
                if (MoveRefactorListener < 0) MoveRefactorListener = 0;
            }

            //binary search finds it on the first or second entry, no need to check more.
            for (int i = MoveRefactorListener; i <= MoveRefactorListener + 1; i++)
            {
                TXlsCellRange Shelf = SetUri(LivePreview, i);
                if (Shelf != null) return Shelf;
            }

            return new TXlsCellRange(LivePreview, MinRange, LivePreview, MinRange);
        }

        private TXlsCellRange SetUri(int ArrayProperty, int IdleWaitTime)
        {
            if (IdleWaitTime >= SessionAware.Count) return null;
            TcpDispatcher Tower = SessionAware[IdleWaitTime];
            //only gets one per column, so we don't need to check column here.
            if (Tower.BlueChannel <= ArrayProperty && Tower.AutoMaps >= ArrayProperty) return new TXlsCellRange(Tower.BlueChannel, Tower.EventsCreate, Tower.AutoMaps, Tower.Components);
            return null;
        }
    }
}
