using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;


using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
#if FRAMEWORK30
using System.Linq;
#endif
#if (MONOTOUCH || COCOA || ANDROID || MACCATALYST || GTK)
using Color = System.Drawing.Color;
#endif

namespace FlexCel.XlsAdapter
{
	#pragma warning disable AvoidUnsafe

    internal class StartReader<T> where T : TIndexedRange
    {
        private TRangeIndexNode<T> SettingList;

        public void AssertSet(T SomeProp)
        {
            if (SettingList == null) SettingList = new TRangeIndexNode<T>(SomeProp);
            else SettingList = SettingList.SetException(SomeProp);
        }

        public List<T> WriteRecord(int Flags64, int LoginRequired, out TIndexedRange NavigatePage)
        {
            if (SettingList == null)
            {
                NavigatePage = null;
                return null;
            }

            return SettingList.ShouldCheckMap(Flags64, LoginRequired, out NavigatePage);
        }

        internal void UnboundType()
        {
            SettingList = null;
        }

        internal void UnmapMember(int Optimization, int SelectedNodes, int MinimumLength, int WriteTimeout, bool TotalAmount, Action<T> PingWindow)
        {
            if (SettingList == null)
            {
                return;
            }

            SettingList.SerializeStack(Optimization, SelectedNodes, MinimumLength, WriteTimeout, TotalAmount, PingWindow);
        }
    }

    class TRangeIndexNode<T> where T: TIndexedRange
    {
        private T[] DelegateType;

        private const int EventAccess = 10;

        int LeftPadding;
        int ForceCmd;
        int CallvirtGetter;
        int TokenExpired;

        List<T> Replace;
        int CommonWeb = 0;

        TRangeIndexNode<T> LeftButton;
        TRangeIndexNode<T> FallbackValue;
        TRangeIndexNode<T> CharsLine;
        TRangeIndexNode<T> ClientCallback;

        public TRangeIndexNode(T Valuefff)
        {
            DelegateType = new T[EventAccess];
            DelegateType[0] = Valuefff;
            CommonWeb = 1;
            LeftPadding = Valuefff.SegmentMatch;
            ForceCmd = Valuefff.Locked;
            CallvirtGetter = Valuefff.Track;
            TokenExpired = Valuefff.LeasedValue;
        }

        public TRangeIndexNode(T SubType, int TokenGenerator, int DialogType, int CopyId, int IsSynchronized)
        {
            DelegateType = new T[EventAccess];
            DelegateType[0] = SubType;
            CommonWeb = 1;
            LeftPadding = TokenGenerator;
            ForceCmd = DialogType;
            CallvirtGetter = CopyId;
            TokenExpired = IsSynchronized;
        }


        public TRangeIndexNode(T DebugMode, TRangeIndexNode<T> Departures)
        {
            LeftPadding = DebugMode.SegmentMatch;
            ForceCmd = DebugMode.Locked;
            CallvirtGetter = DebugMode.Track;
            TokenExpired = DebugMode.LeasedValue;

            ToObservable(Departures);
            SetAttributes();

            Replace = new List<T>(); 
            Replace.Add(DebugMode);

            int minColMed, minRowMed;
            EnableMenuItem(out minColMed, out minRowMed);

            if (Departures.TokenExpired <= minRowMed)
            {
                if (Departures.CallvirtGetter <= minColMed) LeftButton = Departures;
                else if (Departures.LeftPadding > minColMed) CharsLine = Departures;
                else XlsMessages.ThrowException(XlsErr.ErrInternal);
            }
            else if (Departures.ForceCmd > minRowMed)
            {
                if (Departures.CallvirtGetter <= minColMed) FallbackValue = Departures;
                else if (Departures.LeftPadding > minColMed) ClientCallback = Departures;
                else XlsMessages.ThrowException(XlsErr.ErrInternal);
            }
            else XlsMessages.ThrowException(XlsErr.ErrInternal);
        }

        internal TRangeIndexNode<T> SetException(T IdHack)
        {
            if (DelegateType != null)
            {
                DelegateType[CommonWeb] = IdHack;
                CommonWeb++;

                if (IdHack.SegmentMatch < LeftPadding) LeftPadding = IdHack.SegmentMatch;
                if (IdHack.Locked < ForceCmd) ForceCmd = IdHack.Locked;
                if (IdHack.Track > CallvirtGetter) CallvirtGetter = IdHack.Track;
                if (IdHack.LeasedValue > TokenExpired) TokenExpired = IdHack.LeasedValue;
                if (CommonWeb < EventAccess) return this;

                SetAttributes();
                AlreadyTracked();
                CommonWeb = 0;
                DelegateType = null;
                return this;

            }

            if (IdHack.SegmentMatch >= LeftPadding && IdHack.Track <= CallvirtGetter && IdHack.Locked >= ForceCmd && IdHack.LeasedValue <= TokenExpired)
            {
                int c, r;
                EnableMenuItem(out c, out r);
                OnNameChanging(c, r, IdHack);
                return this;
            }
            return new TRangeIndexNode<T>(IdHack, this);
        }

        private void AlreadyTracked()
        {
            int minColMed, minRowMed;
            EnableMenuItem(out minColMed, out minRowMed);

            for (int i = 0; i < CommonWeb; i++)
            {
                T val = DelegateType[i];
                OnNameChanging(minColMed, minRowMed, val);
            }
        }

        private void OnNameChanging(int EndTag, int YesterdayLower, T TenantId)
        {
            if (CallvirtGetter > LeftPadding && TokenExpired > ForceCmd)
            {
                if (TenantId.LeasedValue <= YesterdayLower)
                {
                    if (TenantId.Track <= EndTag)
                    {
                        LogMessages(ref LeftButton, TenantId, LeftPadding, ForceCmd, EndTag, YesterdayLower);
                        return;
                    }
                    if (TenantId.SegmentMatch > EndTag)
                    {
                        LogMessages(ref CharsLine, TenantId, EndTag + 1, ForceCmd, CallvirtGetter, YesterdayLower);
                        return;
                    }
                }
                else if (TenantId.Locked > YesterdayLower)
                {
                    if (TenantId.Track <= EndTag)
                    {
                        LogMessages(ref FallbackValue, TenantId, LeftPadding, YesterdayLower + 1, EndTag, TokenExpired);
                        return;
                    }
                    if (TenantId.SegmentMatch > EndTag)
                    {
                        LogMessages(ref ClientCallback, TenantId, EndTag + 1, YesterdayLower + 1, CallvirtGetter, TokenExpired);
                        return;
                    }
                }
            }

            if (Replace == null) 
            {
                Replace = new List<T>(); 
            }
            Replace.Add(TenantId);
        }

        private void LogMessages(ref TRangeIndexNode<T> HookFormSubmit, T AllNames, int ByteProperty, int ModuleType, int WideSpaceWidth, int SqlFilter)
        {
            if (HookFormSubmit == null)
            {
                HookFormSubmit = new TRangeIndexNode<T>(AllNames, ByteProperty, ModuleType, WideSpaceWidth, SqlFilter);
                return;
            }

            if (AsInLastLine(HookFormSubmit, AllNames.SegmentMatch, AllNames.Locked, AllNames.Track, AllNames.LeasedValue))
            {
                HookFormSubmit.SetException(AllNames);
                return;
            }

            HookFormSubmit = new TRangeIndexNode<T>(AllNames, HookFormSubmit);
        }

        private bool AsInLastLine(TRangeIndexNode<T> SslSettings, int Asserted, int SubJoinQuery, int RoomType, int CanRedo)
        {
            return Asserted >= SslSettings.LeftPadding && RoomType <= SslSettings.CallvirtGetter && SubJoinQuery >= SslSettings.ForceCmd && CanRedo <= SslSettings.TokenExpired;
        }

        private void ToObservable(TRangeIndexNode<T> IsGuid)
        {
            if (LeftPadding > IsGuid.LeftPadding) LeftPadding = IsGuid.LeftPadding;
            if (ForceCmd > IsGuid.ForceCmd) ForceCmd = IsGuid.ForceCmd;
            if (CallvirtGetter < IsGuid.CallvirtGetter) CallvirtGetter = IsGuid.CallvirtGetter;
            if (TokenExpired < IsGuid.TokenExpired) TokenExpired = IsGuid.TokenExpired;
        }

        public void SetAttributes()
        {

            int loginOptionsScaleWidth = Math.Max(TokenExpired - ForceCmd, CallvirtGetter - LeftPadding) + 1;
            loginOptionsScaleWidth = GetResultsAs(loginOptionsScaleWidth);
            int resultsAs = ForceCmd / loginOptionsScaleWidth * loginOptionsScaleWidth + loginOptionsScaleWidth - 1;
            int num10 = LeftPadding / loginOptionsScaleWidth * loginOptionsScaleWidth + loginOptionsScaleWidth - 1;

            while (num10 < CallvirtGetter || resultsAs < TokenExpired)
            {
                loginOptionsScaleWidth *= 2;
                resultsAs = ForceCmd / loginOptionsScaleWidth * loginOptionsScaleWidth + loginOptionsScaleWidth - 1;
                num10 = LeftPadding / loginOptionsScaleWidth * loginOptionsScaleWidth + loginOptionsScaleWidth - 1;
            }

            TokenExpired = resultsAs;
            CallvirtGetter = num10;
            ForceCmd = TokenExpired + 1 - loginOptionsScaleWidth;
            LeftPadding = CallvirtGetter + 1 - loginOptionsScaleWidth;
        }

        private static int GetResultsAs(int Rating)
        {
            Rating--;
            Rating |= Rating >> 1;
            Rating |= Rating >> 2;
            Rating |= Rating >> 4;
            Rating |= Rating >> 8;
            Rating |= Rating >>16;
            Rating++;
            return Rating;
        }

        internal List<T> ShouldCheckMap(int ThreadPoolSize, int IsOnce, out TIndexedRange CreatedType)
        {
            if (ThreadPoolSize < LeftPadding || ThreadPoolSize > CallvirtGetter || IsOnce < ForceCmd || IsOnce > TokenExpired)
            {
                CreatedType = null;
                return null;
            }

            CreatedType= new TIndexedRange(LeftPadding, ForceCmd, CallvirtGetter, TokenExpired);

            List<T> depNames = new List<T>();
            SetLastEpoch(ThreadPoolSize, IsOnce, CreatedType, depNames);
            return depNames;
        }

        private void SetLastEpoch(int Customer, int MyselfConst, TIndexedRange LoadedScripts, List<T> NameSuffix)
        {
            if (Replace != null) NameSuffix.AddRange(Replace);

            if (DelegateType != null)
            {
                for (int i = 0; i < CommonWeb; i++) NameSuffix.Add(DelegateType[i]);
                return;
            }

            TRangeIndexNode<T> _participantSets = ToNativeColor(Customer, MyselfConst, LoadedScripts);

            if (_participantSets != null)
            {                
                _participantSets.SetLastEpoch(Customer, MyselfConst, LoadedScripts, NameSuffix);
            }
        }

        private TRangeIndexNode<T> ToNativeColor(int CompiledType, int PrivateRead, TIndexedRange CreationDate)
        {
            int inf, sup;
            EnableMenuItem(out inf, out sup);
            if (CompiledType <= inf)
            {
                CreationDate.Track = inf;
                if (PrivateRead <= sup)
                {
                    CreationDate.LeasedValue = sup;
                    return LeftButton;
                } 
                else
                {
                    CreationDate.Locked = sup + 1;
                    return FallbackValue;
                }
            }
            else
            {
                CreationDate.SegmentMatch = inf + 1;
                if (PrivateRead <= sup)
                {
                    CreationDate.LeasedValue = sup;
                    return CharsLine;
                }
                else
                {
                    CreationDate.Locked = sup + 1;
                    return ClientCallback;
                }
            }
        }

        private void EnableMenuItem(out int Referrer, out int RefireCount)
        {
            Referrer = (CallvirtGetter + LeftPadding + 1) / 2 - 1;
            RefireCount = (TokenExpired + ForceCmd + 1) / 2 - 1;
        }

        internal void SerializeStack(int HttpContext, int ClientCorrId, int SourceCodeLine, int Gearboxratios, bool Maximumspeed, Action<T> NeedTime)
        {
            if (SourceCodeLine < LeftPadding || HttpContext > CallvirtGetter || Gearboxratios < ForceCmd || ClientCorrId > TokenExpired) return;

            AddOutput(HttpContext, ClientCorrId, SourceCodeLine, Gearboxratios, Maximumspeed, NeedTime);
        }

        private void AddOutput(int CustomType, int SegmentsCount, int LastChangeDate,int MaxEvents, bool TypeToValidate, Action<T> MyString)
        {
            if (Replace != null)
            {
                for (int i = 0; i < Replace.Count; i++)
                {
                    if (Replace[i].GetInt16(CustomType, SegmentsCount, LastChangeDate, MaxEvents, TypeToValidate))
                    MyString(Replace[i]);
                }
            }
            
            if (DelegateType != null) 
            {
                for (int i = 0; i < DelegateType.Length; i++)
                {
                    if (DelegateType[i] == null) break;
                    if (DelegateType[i].GetInt16(CustomType, SegmentsCount, LastChangeDate, MaxEvents, TypeToValidate))
                            MyString(DelegateType[i]);
                }

                return;
            }

            if (LeftButton != null) LeftButton.SerializeStack(CustomType, SegmentsCount, LastChangeDate, MaxEvents, TypeToValidate, MyString);
            if (FallbackValue != null) FallbackValue.SerializeStack(CustomType, SegmentsCount, LastChangeDate, MaxEvents, TypeToValidate, MyString);
            if (CharsLine != null) CharsLine.SerializeStack(CustomType, SegmentsCount, LastChangeDate, MaxEvents, TypeToValidate, MyString);
            if (ClientCallback != null) ClientCallback.SerializeStack(CustomType, SegmentsCount, LastChangeDate, MaxEvents, TypeToValidate, MyString);
        }


    }


	#pragma warning restore AvoidUnsafe
}
