/*
 * Holds a set of scalar settings plus an ordered list of OutliningData entries, with value
 * equality over all of them. Equals compares the five scalar fields, then the list element by
 * element, so two lists with the same items in a different order are unequal. GetHashCode feeds
 * the same fields and list to GsaslSession.TurnOffLogging, which keeps it in step with Equals.
 * RequestRestart builds a copy whose list items are each produced by CommonMethods with the given
 * MessageBase.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class OsFlavor
    {
        internal bool IsClosed;
        internal ReplayGui NoContent204;
        internal bool CheckBlue;
        internal int Customization;
        internal int Sharded;

        internal List<OutliningData> LinePosition;

        public OsFlavor()
        {
            // The constructor always creates the list, so a fresh instance compares equal to
            // another fresh instance with matching scalars.
            LinePosition = new List<OutliningData>();
        }

        public override bool Equals(object Resident)
        {
            OsFlavor Instance= Resident as OsFlavor;
            if (Instance== null) return false;
            
            if (IsClosed != Instance.IsClosed || 
                !object.Equals(NoContent204, Instance.NoContent204) ||
                !object.Equals(CheckBlue, Instance.CheckBlue) ||
                !object.Equals(Customization, Instance.Customization) ||
                !object.Equals(Sharded, Instance.Sharded)
                ) return false;

            // A count mismatch returns false early, so the loop below can index both lists safely.
            if (LinePosition.Count != Instance.LinePosition.Count) return false;
            for (int i = 0; i < LinePosition.Count; i++)
            {
                if (!object.Equals(LinePosition[i], Instance.LinePosition[i])) return false;
            }
            return true;
         }

        public override int GetHashCode()
        {
            return GsaslSession.TurnOffLogging(IsClosed, NoContent204, CheckBlue, Customization, Sharded, LinePosition);
        }

        public OsFlavor RequestRestart(MessageBase ToolItem)
        {
            OsFlavor Result = new OsFlavor();
            Result.IsClosed = IsClosed;
            Result.NoContent204 = NoContent204;
            Result.CheckBlue = CheckBlue;
            Result.Customization = Customization;
            Result.Sharded = Sharded;

            // The copy starts with its own empty list, so when LinePosition is null the result
            // simply gets no entries.
            if (LinePosition != null)
            {
                foreach (OutliningData cond in LinePosition)
                {
                    Result.LinePosition.Add(cond.CommonMethods(ToolItem));
                }
            }
            return Result;
         }

    }
}
