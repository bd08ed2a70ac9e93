/*
 * Keeps the registered mappings in a sorted list, keyed case-insensitively by name, and makes
 * every added or renamed name unique by appending a number. It also keeps a numeric counter.
 * TestIntCtor hands out the next value of that counter. ToSnapshot and OnLeave raise the counter
 * so later values stay above any number already in use.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using System.Globalization;
using System.Security;
namespace FlexCel.XlsAdapter
{
    internal class HashSetHelper
    {
        private int InitialTorque;
        private readonly SortedList<string, MemberMapping> OctalInteger = new SortedList<string, MemberMapping>(StringComparer.OrdinalIgnoreCase);
        public int ResultPath { get { return OctalInteger.Count; } }
        private string MakeUniqueName(string Abbreviated, Func<string, bool> IsGenericTask)
        {
            string Result = Abbreviated;
            // If the name is free in the list, only the optional outside check can reject it. A
            // rejected name is retried once as the stem plus the first number the check accepts.
            // The loop exits with i >= 0 only if that retried name is itself in the list.
            int i = OctalInteger.IndexOfKey(Result);
            while (i < 0)
            {
                if (IsGenericTask == null || !IsGenericTask(Result)) return Result; Result = Abbreviated + (FindFreeSuffix(IsGenericTask, Abbreviated, 0) + 1).ToString(CultureInfo.InvariantCulture); i = OctalInteger.IndexOfKey(Result);
            }

            long MaxSuffix;
            // A name with no trailing digits counts as number 1. For example, if "Table" and
            // "Table3" exist, adding "Table" splits to the stem "Table" with 1, the scan raises
            // that to 3, and the result is "Table4" unless the outside check rejects it.
            SplitTrailingNumber(Result, out Result, out MaxSuffix);

            // Names sharing the stem need not sit next to the found key in sorted order, so every
            // key is checked.
            for (var j = i + 1; j < OctalInteger.Count; j++)
            {
                UpdateMaxSuffix(j, Result, ref MaxSuffix);
            }

            for (var j = i - 1; j >= 0; j--)
            {
                UpdateMaxSuffix(j, Result, ref MaxSuffix);
            }

            MaxSuffix = FindFreeSuffix(IsGenericTask, Result, MaxSuffix); return Result + (MaxSuffix + 1).ToString(CultureInfo.InvariantCulture);
        }

        private static long FindFreeSuffix(Func<string, bool> EndTag, string FontHeight, long DeleteRole)
        {
            // This steps the number up until the outside check accepts stem+(n+1), and returns
            // that n. With no check it returns the starting value unchanged.
            for (; EndTag != null && EndTag(FontHeight + (DeleteRole + 1).ToString(CultureInfo.InvariantCulture)); DeleteRole++)
            { }
            return DeleteRole;
        }

        private bool UpdateMaxSuffix(int CacheDiscovery, string SubFlowMode, ref long Counter2)
        {
            string FKey2; long AdditionalPar2;
            SplitTrailingNumber(OctalInteger.Keys[CacheDiscovery], out FKey2, out AdditionalPar2);

            if (!string.Equals(FKey2, SubFlowMode, StringComparison.OrdinalIgnoreCase)) return false;

            if (AdditionalPar2 > Counter2)
                Counter2 = AdditionalPar2;

            return true;
        }

        private static void SplitTrailingNumber(string XrdsUrl, out string PrimaryKey, out long CancelCommand)
        {
            PrimaryKey = "";
            CancelCommand = 0;

            if (string.IsNullOrEmpty(XrdsUrl)) return;
            int i = XrdsUrl.Length - 1;
            while (i >= 0 && char.IsDigit(XrdsUrl, i)) i--;

            PrimaryKey = XrdsUrl.Substring(0, i + 1);

            if (i + 1 >= XrdsUrl.Length)
            {
                CancelCommand = 1;
                return;
            }

            // Convert.ToInt64 throws OverflowException when the digit run is too long to fit in a
            // long.
            CancelCommand = Convert.ToInt64(XrdsUrl.Substring(i + 1));
        }

        public int TestIntCtor()
        {
            InitialTorque++; return InitialTorque;
        }

        public void ToSnapshot(int DeleteAllTasks)
        {
            if (DeleteAllTasks > InitialTorque) InitialTorque = DeleteAllTasks;
        }

        public void OnLeave(MemberMapping MyLookup, Func<string, bool> Political)
        {
            MyLookup.ParamPathKey = MakeUniqueName(MyLookup.ParamPathKey, Political);
            MyLookup.SizeOfData = MyLookup.ParamPathKey;
            OctalInteger.Add(MyLookup.ParamPathKey, MyLookup);
            // Raising the counter to the mapping's own number means later TestIntCtor values
            // cannot reuse it.
            if (MyLookup.GoodbyeMessage > InitialTorque) InitialTorque = MyLookup.GoodbyeMessage;
        }

        public void bd6fa67ba72e6467db4a313b0f5df8021(string BagType)
        {
            // SortedList.Remove does nothing when the key is absent.
            OctalInteger.Remove(BagType);
        }

        public int TryDequeue(string BaseText)
        {
            // Returns -1 when the name is not present.
            return OctalInteger.IndexOfKey(BaseText);
        }

        public bool ToPercent(string ValueIndex)
        {
            return OctalInteger.ContainsKey(ValueIndex);
        }

        public bool PathCulture(string IconForeground, out MemberMapping NumericValue)
        {
            return OctalInteger.TryGetValue(IconForeground, out NumericValue);
        }

        public Guid LoadFromXml(string PaddingLeft)
        {
            MemberMapping Mapping;
            // This throws ErrTableNotFound, so Mapping is only read when the name exists.
            if (!OctalInteger.TryGetValue(PaddingLeft, out Mapping)) FlxMessages.ThrowException(FlxErr.ErrTableNotFound, PaddingLeft);
            return Mapping.FinallyScope;
        }

        internal void xce54f10f724142bab77b33d53c544a6a(string Verifier, ref string IsPInvokeImpl, Func<string, bool> IsVariadic)
        {
            MemberMapping Mapping;
            if (!OctalInteger.TryGetValue(Verifier, out Mapping)) FlxMessages.ThrowException(FlxErr.ErrTableNotFound, Verifier);
            // The old key is removed before the new name is made unique, so renaming a mapping to
            // its own name, or a case variant of it, does not pick up a numeric suffix. The final
            // name is written back through the ref parameter.
            OctalInteger.Remove(Verifier);
            IsPInvokeImpl = MakeUniqueName(IsPInvokeImpl, IsVariadic);
            Mapping.SizeOfData = IsPInvokeImpl;
            Mapping.ParamPathKey = Mapping.SizeOfData;
            OctalInteger.Add(Mapping.SizeOfData, Mapping);
        }

    }
}
