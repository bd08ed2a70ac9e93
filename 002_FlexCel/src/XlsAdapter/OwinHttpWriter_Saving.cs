using System;
#if(FRAMEWORK30)
#endif

namespace FlexCel.XlsAdapter
{
    partial class OwinHttpWriter: NonceRow
    {
        internal long ServicesFor(AutoHideBox saveData, bool inArray, int MenuCategory)
        {
            long SyncAccepted = ParseAliasList();
            long estimatedSize = FindNews.GetEpoch() +
                saveData.LengthWorks() + 
                DisposeHandler.SetFlyValue(_CalgMD5) +
                GetIndexOf(BrushSize) +
                ItemConverter.DefaultAnswer +
                StructInfo.RunTestMethod() +
                GetIndexOf(QuoteSym) +
                (MenuCategory < 0 ? LoginPrompt.InStates() : 0L) +
                GetIndexOf(ReadInput(Invite)) +
                GetIndexOf(ReadInput(CommitByte)) +
                GetIndexOf(CSharp4) +
                ImageId.DefaultAnswer +
                GetIndexOf(RootRole) +
                ToExpression.AsFile() +
                (MenuCategory < 0 ? IsStreamEnd(Resource4) : GetIndexOf(new StubConnection())) +
                TableOperation.LoadFromLiquid() +
                GenericImpl.WriteIndent() +
                TableOperation.LoadFromLiquid() +
                TableOperation.LoadFromLiquid() +
                TableOperation.LoadFromLiquid() +
                GetIndexOf(StartVC) +
                WrappedTarget.DefaultAnswer +
                ConsumerSecret.ArchiveEvery +
                StringA.StatusMessage6(this, ArrivalTime) +
                SubName.DefaultAnswer +
                Authenticator.DefaultAnswer +
                MethodHandle.DefaultAnswer +
                GetIndexOf(SWButton) +
                GetIndexOf(Finally) +
                NewMember.DefaultAnswer +
                LastName.DefaultAnswer +
                CairoColor.DefaultAnswer +
                TableOperation.LoadFromLiquid();


            if (MenuCategory < 0)
            {
                estimatedSize += LoginPrompt.ExtendInfinite() +
                    IsEndTag.DefaultAnswer;
            }
            else estimatedSize += LoginPrompt.ResolveSubs(MenuCategory);

            estimatedSize +=
                GetIndexOf(ReadWrite) +
                GetIndexOf(Weight) +
                GetViewSource(TargetAlias) +
                OtherMethods.GetETag() +
                RealObject.DefaultAnswer +
                TriggerKey.DefaultAnswer +
                SyncAccepted;

            estimatedSize += (MenuCategory < 0? BufferSize.CreateSibling(ModifierType) +
                WindowCommands.CreateSibling(ModifierType):0)
                 + CANCELLED.Reset1(inArray) +
                 FoldersPath.DefaultAnswer +
                 GetIndexOf(Execute) +
                 GetIndexOf(AllNodes) +
                 IsObsolete.DefaultAnswer +
                 ImportFromFile.DefaultAnswer +
                 GetIndexOf(MediaTypeKey) +
                 GetIndexOf(EventC) +
                 GetIndexOf(LastUsedQueue) +
                 GetIndexOf(MaxReadSize) +
                 AllEndpoints.DefaultAnswer;

            return estimatedSize;
        }

        private int ParseAliasList()
        {
            switch (ModifierType.RecalcVersion)
            {
                case FlexCel.Core.TRecalcVersion.Never:
                    return 0;

                case FlexCel.Core.TRecalcVersion.SameAsInputFile:
                    return GetIndexOf(Pipelines);

                default:
                    return 12;
            }
        }

        internal override long TestUpdateMany(AutoHideBox saveData, bool inArray)
        {
            return base.TestUpdateMany(saveData, inArray) +
                ServicesFor(saveData, inArray, -1);
        }

        internal override long AssignHash(int sheet, FlexCel.Core.TXlsCellRange range, AutoHideBox saveData, bool inArray)
        {
            return base.AssignHash(sheet, range, saveData, inArray) +
                ServicesFor(saveData, inArray, sheet);
        }

        private static void GetILOffset(FlexCel.Core.TRecalcVersion RecalcVersion, DatePrompt datePrompt, ExistsCommand stream, FubuRuntime data, ProdTypeB writer)
        {
            switch (RecalcVersion)
            {
                case FlexCel.Core.TRecalcVersion.Never:
                    break;

                case FlexCel.Core.TRecalcVersion.SameAsInputFile:
                    writer.FormatJson(datePrompt);
                    break;

                default:
                    DatePrompt.AssignRenderer(stream, data, RecalcVersion);
                    break;
            }
        }

        private void UrlEscape(ExistsCommand stream, FubuRuntime data, int sheet)
        {
            if (RequiredList == null || RootUsingScope == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

            RequiredList.Download(stream, data, 0);
            FindNews.TestHexInfo(stream, data);

            if (stream.ModifierTokens.TraceSwitch != null)
            {
                byte[] Buffer = stream.ModifierTokens.TraceSwitch.ParseStub();
                stream.TestTearDown(Buffer, Buffer.Length);
            }


            if (_CalgMD5)
                DisposeHandler.DeliverEvent(stream);
            FindNews.GetOrdinal(stream, data);

            ProdTypeB writer = new ProdTypeB(stream, data);
            writer.FormatJson(BrushSize);

            ItemConverter.UpdateLevels(stream, data, 0);
            StructInfo.CtorsCache(stream);

            writer.FormatJson(QuoteSym);
            if (sheet < 0)
                LoginPrompt.OnRowDeleted(stream);

            writer.FormatJson(ReadInput(Invite));
            writer.FormatJson(ReadInput(CommitByte));
            writer.FormatJson(CSharp4);

            ImageId.UpdateLevels(stream, data, 0);

            writer.FormatJson(RootRole);

            ToExpression.GetParentPanel(stream, data);

            if (sheet < 0)
            {
                foreach (StubConnection c in Resource4)
                    writer.FormatJson(c);
            }
            else
            {
                StubConnection conn = new StubConnection();
                writer.FormatJson(conn);
            }

            MongoSymbol.HidesByName(stream, SendAsync);
            NullTarget.NextResult(stream, Failure);
            RunningSearch.GetClient(stream, ColorOutHigh);
            WarningRegions.FormatRange(stream, TwoBytesOpCode);
            UintParser.GetterMethod(stream, Boundary);
            writer.FormatJson(StartVC);

            WrappedTarget.UpdateLevels(stream, data, 0);
            ConsumerSecret.UpdateLevels(stream, data, 0);

            StringA.ExplicitUnsafe(stream, ref data, ArrivalTime);

            SubName.UpdateLevels(stream, data, 0);
            Authenticator.UpdateLevels(stream, data, 0);
            MethodHandle.UpdateLevels(stream, data, 0);
            writer.FormatJson(SWButton);
            writer.FormatJson(Finally);
            NewMember.UpdateLevels(stream, data, 0);
            LastName.UpdateLevels(stream, data, 0);
            CairoColor.UpdateLevels(stream, data, 0);

            ConnectionData.CanSetIP(stream, BytesRead);
            if (sheet < 0)
            {
                LoginPrompt.TestExec(stream, data);
                IsEndTag.UpdateLevels(stream, data, 0);
            }
            else
            {
                LoginPrompt.EventsOfType(stream, data, sheet);
            }

            writer.FormatJson(ReadWrite);
            writer.FormatJson(Weight);
            writer.Substitute10(TargetAlias);
            OtherMethods.Advance(stream, data);
            RealObject.UpdateLevels(stream, data, 0);
            TriggerKey.UpdateLevels(stream, data, 0);
            
            GetILOffset(ModifierType.RecalcVersion, Pipelines, stream, data, writer);

            if (sheet < 0)
            {
                BufferSize.ChangeValue(stream, data);
                WindowCommands.ChangeValue(stream, data);
            }

            CANCELLED.ChangeTheme(stream, data);
            FoldersPath.UpdateLevels(stream, data, 0);
            writer.FormatJson(Execute);
            writer.FormatJson(AllNodes);

            IsObsolete.UpdateLevels(stream, data, 0);
            ImportFromFile.UpdateLevels(stream, data, 0);
            MediaTypeKey.Download(stream, data, 0);
            writer.FormatJson(EventC);
            writer.FormatJson(LastUsedQueue);
            writer.FormatJson(MaxReadSize);
            AllEndpoints.UpdateLevels(stream, data, 0);

            RootUsingScope.Download(stream, data, 0);
        }

        private MvxSetupState ReadInput(MvxSetupState item)
        {
            if (xls.CreateRSA()) return null;
            return item;
        }

        internal override void WriteToCache(ExistsCommand stream, FubuRuntime data)
        {
            UrlEscape(stream, data, -1);
        }

        internal override void PrimInterface(ExistsCommand stream, FubuRuntime data, int sheet, FlexCel.Core.TXlsCellRange range)
        {
            UrlEscape(stream, data, sheet);
        }

        internal override void ValidIfTrue(OAuthWorkflow workflow, AddressType address)
        {
            if (RequiredList == null || RootUsingScope == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

            RequiredList.ActiveFormTest(workflow, 0, address);

            foreach (StubConnection c in Resource4) 
            {
                if (c != null) c.ActiveFormTest(workflow, 0, address);    
            }

            WrappedTarget.VariadicArgs1(workflow, 0, address);
            ConsumerSecret.VariadicArgs1(workflow, 0, address);
            ArrivalTime.VariadicArgs1(workflow, 0, address);
            LoginPrompt.AddArguments(workflow, address);
            RealObject.VariadicArgs1(workflow, 0, address);
            RootUsingScope.ActiveFormTest(workflow, 0, address);
        }

        internal void ParseLineRange(FlexCel.Core.TXlsCellRange range, FlexCel.Core.TFlxInsertMode insertMode, int rowCount, int colCount, int rowOffset, int colOffset, FooLayout info)
        {
            RealObject.TestUtc(range.ShowHelp(rowCount, colCount, insertMode), rowOffset, colOffset, info);
            _ToolToolBar.CamelCaseMatch(range.ShowHelp(rowCount, colCount, insertMode), rowOffset, colOffset, info);
            if (Finance != null) Finance.CamelCaseMatch(range.ShowHelp(rowCount, colCount, insertMode), rowOffset, colOffset, info);
            if (CurrentLo != null) CurrentLo.CamelCaseMatch(range.ShowHelp(rowCount, colCount, insertMode), rowOffset, colOffset, info);
        }


        internal void InitEntities(FlexCel.Core.TXlsCellRange range, int rowCount, int colCount, FooLayout info)
        {
            checked
            {
                RealObject.TestUtc(range, 0 - rowCount, 0 - colCount, info);
                _ToolToolBar.CamelCaseMatch(range, 0 - rowCount, 0 - colCount, info);
                if (Finance != null) Finance.CamelCaseMatch(range, 0 - rowCount, 0 - colCount, info);
                if (CurrentLo != null) CurrentLo.CamelCaseMatch(range, 0 - rowCount, 0 - colCount, info);
            }
        }

        internal void Test3x0(FlexCel.Core.TXlsCellRange range, int rowOffset, int colOffset, FooLayout info)
        {
            RealObject.VerifyAssigned(range, rowOffset, colOffset, info);
            _ToolToolBar.GetAcl(range, rowOffset, colOffset, info);

            if (Finance != null) Finance.GetAcl(range, rowOffset, colOffset, info);
            if (CurrentLo != null) CurrentLo.GetAcl(range, rowOffset, colOffset, info);
        }

        internal void OnEnterScript(string oldName, string newName)
        {
            RealObject.GetDecimal(oldName, newName);
            _ToolToolBar.ConvertCall(oldName, newName);

            if (Finance != null) Finance.ConvertCall(oldName, newName);
            if (CurrentLo != null) CurrentLo.ConvertCall(oldName, newName);
        }

        internal void IsMacOsX(int sheet, int sheetCount, FactoryHelper helper)
        {
            if (SubSomething) XlsMessages.ThrowException(XlsErr.ErrCantDeleteSheetWithMacros);

            for (int i = 0; i < sheetCount; i++)
            {
                LoginPrompt.CompleteTypes(sheet);
            }
            OtherMethods.ValidateMinute(sheet, -sheetCount);

            
            RealObject.BeginClear(sheet, sheetCount, helper);
        }

        internal void BindToName(int first, int count, ActionEndpoint action)
        {
            RealObject.GetUnchecked(first, count, action);
            ToolToolBar.ParseScript(first, count, action);
            if (Finance != null) Finance.ParseScript(first, count, action);
            if (CurrentLo != null) CurrentLo.ParseScript(first, count, action);
        }

        internal void BeginResize(int first, int target, string name, int count, MySqlDialect info)
        {
            for (int i = 0; i < count; i++)
            {
                LoginPrompt.UpdateTitle(first + i, target, name);
            }
            OtherMethods.ValidateMinute(first, count);
        }

        internal void TestPushAll(OwinHttpWriter source)
        {
            RequiredList = source.RequiredList;
            _CANCELLED = source.CANCELLED;
            _OtherMethods = source.OtherMethods;

            _LoginPrompt = source.LoginPrompt;
            ArrivalTime.EndOfWord7(source.ArrivalTime, WrappedTarget.Numerator - 1, this, source);

            WrappedTarget.GetTypeValue(source.WrappedTarget);

            _RealObject = source.RealObject;
            Resource4 = source.Resource4;
            BrushSize = source.BrushSize;
            TargetAlias = source.TargetAlias;
        }

        internal int HitTestCore(FlexCel.Core.TFlxFormat fmt, string styleName)
        {
            if (!fmt.IsStyle)
            {
                fmt = (FlexCel.Core.TFlxFormat)fmt.Clone();
                fmt.IsStyle = true;
            }

            int pos = Authenticator.BindInt64(styleName);

            if (pos >= 0 && pos < StringA.Numerator)
            {
                ClientOptions newFormat = new ClientOptions(fmt, pos == 0, this, false);
                StringA[pos] = newFormat;
                ArrivalTime.CreateTextRun(pos, newFormat, false);
                return pos;
            }
            else
            {
                ClientOptions newFormat = new ClientOptions(fmt, false, this, false);
                StringA.DeleteEmail(newFormat);
                return StringA.Numerator - 1;
            }
        }

        internal FlexCel.Core.TFlxFormat ParseValue(int index)
        {
            if (index < 0 || index >= StringA.Numerator) index = 0;
            return StringA[index].QuoteWraps(Authenticator, WrappedTarget, ConsumerSecret, Posted, IsShuttingDown);
        }

        internal FlexCel.Core.TFlxFormat SetClassLayout(int index)
        {
            if (index < 0 || index >= ArrivalTime.Numerator) index = 0;
            return ArrivalTime[index].QuoteWraps(Authenticator, WrappedTarget, ConsumerSecret, Posted, IsShuttingDown);
        }

        internal void GetStore(XmlBamlReader reader)
        {
            AudienceScope.IsElement(ref LogimelnoTrale, reader);
        }

        internal void ShowAsHex()
        {
            WindowCommands.CancelStart();
            BufferSize.CancelStart();
        }

        internal void ForFolder(XmlBamlReader reader)
        {
            AudienceScope.IsElement(ref InternalIpJson, reader);
        }

        internal void CreateTable(XmlBamlReader reader)
        {
            AudienceScope.IsElement(ref ItemField, reader);
        }

        internal void TestInt64Shell(XmlBamlReader reader)
        {
            AudienceScope.IsElement(ref BuiltInNumber, reader);
        }
    }
}
