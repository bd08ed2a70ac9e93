/*
 * Orders NodeEvent items by TextViewState and, when those are equal, by EventId. For Snippet and
 * PrintTime these are row then column, so items sort top to bottom and then left to right.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    ///<summary>
    /// Compares NodeEvent items.
    ///</summary> 
    ///<exclude/>
	///<internalClass/>
    internal class FacebookClient: IComparer<NodeEvent>
    {
        #region IComparer<NodeEvent> Members

        public int Compare(NodeEvent x, NodeEvent y)
        {
            if(x.TextViewState != y.TextViewState) return x.TextViewState.CompareTo(y.TextViewState);
            return x.EventId.CompareTo(y.EventId);
        }

        #endregion
    }
}
