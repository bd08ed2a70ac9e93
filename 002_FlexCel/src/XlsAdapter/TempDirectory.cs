/*
 * Keeps an ordered list of LabelsRange objects and fans calls out to them. Items enter and leave
 * through IsClosureType, MyMethod and the indexer, and the list is shared with subclasses through
 * a protected field. Each broadcast method walks the list from index 0 and makes one call on every
 * element with the same arguments. GetAllValues is the exception: it stops at the first element
 * whose AsyncStepInto returns true.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class TempDirectory
    {
        #region Variables

        protected List<LabelsRange> Delegation = new List<LabelsRange>();
        #endregion

        #region Members
        internal void IsClosureType(LabelsRange ModuleCompiled)
        {
            Delegation.Add(ModuleCompiled);
        }

        internal void MyMethod(LabelsRange Detector)
        {
            // List.Remove drops only the first matching entry and does nothing when the item is
            // absent.
            Delegation.Remove(Detector);
        }

        protected void ShortenThis(LabelsRange LastSendTime, int Flags32)
        {
            // The index must lie in 0..Count-1 or the list throws, so this replaces an entry and
            // never grows the list.
            Delegation[Flags32] = LastSendTime;
        }
        internal LabelsRange this[int Replacement]
        {
            get { return Delegation[Replacement]; }
            set { ShortenThis(value, Replacement); }
        }
        #endregion

        #region Misc
        internal int UsingToken
        {
            get { return Delegation.Count; }
        }

        internal void AddSegment(int ValueIndexes, int WrappedTarget, ParseMode SourceFilePath)
        {
            // The bound is re-read from UsingToken on each pass, so it always equals the list's
            // current Count.
            for (int i = 0; i < UsingToken; i++)
            {
                Delegation[i].CreateChildEnv(ValueIndexes, WrappedTarget, SourceFilePath);
            }
        }

        internal void OnPaused(FlexCel.Core.TXlsCellRange IsByReference, int SourceColumn, int CreatorMaps, ParseMode IsProcessed)
        {
            for (int i = 0; i < UsingToken; i++)
            {
                Delegation[i].SingleProperty(IsByReference, SourceColumn, CreatorMaps, IsProcessed);
            }
        }

        internal void HasProperties(FlexCel.Core.TXlsCellRange ItemsMoved, int ElementMethod, int IsMapReduce, ParseMode CorValue)
        {
            for (int i = 0; i < UsingToken; i++)
            {
                Delegation[i].ValidateRunAs(ItemsMoved, ElementMethod, IsMapReduce, CorValue);
            }
        }

        internal void SelectProcess(ParseMode HasPInvokeInfo)
        {
            for (int i = 0; i < UsingToken; i++)
            {
                Delegation[i].TestEnum(HasPInvokeInfo);
            }
        }

        internal bool GetAllValues()
        {
            for (int i = 0; i < UsingToken; i++)
            {
                // Elements after the first true result are not asked, and an empty list gives
                // false.
                if (Delegation[i].AsyncStepInto()) return true;
            }
            return false;

        }

        internal void AllWord(IdType GetIsSpecified)
        {
            for (int i = 0; i < UsingToken; i++)
            {
                Delegation[i].InvokeOnError(GetIsSpecified);
            }
        }

        #endregion
    }
}
