using FlexCel.Core;
#if (WPF)
#endif

namespace FlexCel.Pdf
{
    internal class BaseEntity:
        Wrapper3
    {
        private PluginFixture[] Oldest;
        private PluginFixture[] SliceSize;
        private PluginFixture[] BadXri;
        private RoutingState[] LengthLimit;

        #region Private Methods
        internal void PointToPalette(int PropertyFunc)
        {
            this.Oldest = new PluginFixture[PropertyFunc];
        }

        internal void DoKeyRelease(int ExpiresColumn)
        {
            this.SliceSize = new PluginFixture[ExpiresColumn];
        }

        internal void SendOk(int IntRange)
        {
            this.BadXri = new PluginFixture[IntRange];
        }

        internal void Search2(int ShowArguments, PluginFixture ShowRequestId)
        {
            this.Oldest[ShowArguments] = ShowRequestId;
        }

        internal void TestTimeToLive(int DetailColumn, PluginFixture SourceCount)
        {
            this.SliceSize[DetailColumn] = SourceCount;
        }

        internal void TestBsonNull(int ShowSelection, PluginFixture ListTypeIds)
        {
            this.BadXri[ShowSelection] = ListTypeIds;
        }

        internal void Mixins(int FieldType)
        {
            this.LengthLimit = new RoutingState[FieldType];
        }

        internal void SaveList(int Checklist, RoutingState Broadcast)
        {
            this.LengthLimit[Checklist] = Broadcast;
        }
        #endregion

        public override bool CleanFiles(GenClass InstanceCache, TcpService BirthMonth, int UsingScope, LiftedOperator MemberName, ushort Layout)
        {
            int ItemCount;
            if (!AddFermionTerm(InstanceCache, MemberName, Layout, out ItemCount)) { return false; }
            IsComAttribute(this.LengthLimit, InstanceCache, BirthMonth, UsingScope, ItemCount + 1, MemberName);
            return true;
        }
        public override bool TestBit(GenClass SpaMassage, TcpService BirthDateRaw, int SalePrice, int[] TextLines, int MatchCaseText, LiftedOperator NotNullOne, ushort IsXrds)
        {
            int ItemCount;
            if (!AddFermionTerm(SpaMassage, NotNullOne, IsXrds, out ItemCount)) { return false; }
            AddBindings(this.LengthLimit, SpaMassage, BirthDateRaw, SalePrice, ItemCount + 1, TextLines, MatchCaseText, NotNullOne);
            return true;
        }

        private bool AddFermionTerm(GenClass BusyToolTip, LiftedOperator PublicAccess, ushort Details, out int ParentAssembly)
        {
            int j = 0;
            ParentAssembly = -1;

            for (int i = 0; i < this.SliceSize.Length; )
            {
                ParentAssembly++;
                if (BusyToolTip.GetSubSystem(ParentAssembly)) { return false; }
                ushort node = BusyToolTip.AddNewChunk(ParentAssembly);

                if (!PublicAccess.AppendTypeName(node, Details))
                {
                    int Counter = this.SliceSize[i].AddNamespaces(node);
                    if (Counter < 0) { return false; }
                    i++;
                }
            }

            if (this.Oldest != null)
            {
                j = 0;
                for (int i = 0; i < this.Oldest.Length; )
                {
                    j--;
                    if (BusyToolTip.GetSubSystem(j)) { return false; }
                    ushort node = BusyToolTip.AddNewChunk(j);

                    if (!PublicAccess.AppendTypeName(node, Details))
                    {
                        int Counter = this.Oldest[i].AddNamespaces(node);
                        if (Counter < 0) { return false; }
                        i++;
                    }
                }
            }

            if (this.BadXri != null)
            {
                j = ParentAssembly;
                for (int i = 0; i < this.BadXri.Length; )
                {
                    j++;
                    if (BusyToolTip.GetSubSystem(j)) { return false; }
                    ushort node = BusyToolTip.AddNewChunk(j);

                    if (!PublicAccess.AppendTypeName(node, Details))
                    {
                        int Counter = this.BadXri[i].AddNamespaces(node);
                        if (Counter < 0) { return false; }
                        i++;
                    }
                }

            }

            return true;
        }
    }
}
