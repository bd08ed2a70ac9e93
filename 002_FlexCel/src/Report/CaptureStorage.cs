using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Globalization;
#if (WPF)
using System.Windows.Controls;
using System.Windows;
using CDT = System.Windows;
#elif(MONOMAC)
using MonoMac.AppKit;
using MonoMac.Foundation;
#elif(MONOTOUCH)
using MonoTouch.UIKit;
using MonoTouch.Foundation;
#elif(ANDROID)
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;
#elif(HTML5)
using FlexCel.Pdf;
#endif

namespace FlexCel.Report
{
	class CaptureStorage : VirtualDataTable
    {
        [Borrower] internal SeatCreated ReturnType;
        internal string FnDo3;

        #region VirtualDataTable
        internal int BodyResult;
        public int InputStream;
        public CaptureStorage(string InvalidEmail, VirtualDataTable IntendedFiles, string MapBsonArrayTo, int CurrentResults): base(InvalidEmail, IntendedFiles)
        {
            FnDo3 = MapBsonArrayTo;
            BodyResult = CurrentResults;
        }

        public override CultureInfo Locale
        {
            get { return ReturnType.OutputCount; }
        }

        public override VirtualDataTableState CreateState(string LastLineNumber, TMasterDetailLink[] RemoteTrim, TSplitLink CityType)
        {
            return new LeafMember(this);
        }

        public override int ColumnCount
        {
            get { return 1; }
        }

        public override int GetColumn(string ExpiresIn)
        {
            if (String.Equals(ExpiresIn, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return 0;
            return -1; //column not found
        }

        public override string GetColumnName(int CssClass)
        {
            return ReportTag.StrRowPosColumn; //we don't need to return the real name, because we will never get called back with the name.
        }

        public override string GetColumnCaption(int FindCoffeeShop)
        {
            return ReportTag.StrRowPosColumn; //This column won't be used in the report.
        }
        #endregion
    }

    class LeafMember : VirtualDataTableState
    {
        int HashProv;
        int Prepare0;
        #region VirtualDataTableState
        public LeafMember(VirtualDataTable PathInfo): base(PathInfo)
        {
            HashProv = -1;
        }

        public override int RowCount
        {
            get
            {
                if (SkillEvents == null) return ((CaptureStorage)TableData).InputStream;

                if (HashProv != Position)
                {
                    int StopTotal = SkillEvents.StopTotal();
                    int SplitCount = SkillEvents.ShiftLeftRole.SplitCount;
                    if (StopTotal <= 0 || SplitCount <= 0)
                    {
                        Prepare0 = 0;
                    }
                    else
                    {
                        Prepare0 = GetForeignKey(StopTotal, SplitCount);
                    }
                    HashProv = Position;
                }
                return Prepare0;
            }
        }

        internal static int GetForeignKey(int Select, int BaseAddTask)
        {
            return checked((Select - 1) / BaseAddTask + 1);
        }

        public override object GetValue(int CastType)
        {
            return checked(Position + 1);
        }

        public override object GetValue(int Products, int ItemBox)
        {
            return checked(Products + 1);
        }

        public override void MoveFirst()
        {
            // do nothing.
        }

        public override void MoveNext()
        {
            //do nothing.
        }

        public override void MoveMasterRecord(TMasterDetailLink[] HasFile, TSplitLink GuidProperty)
        {
            HashProv = -1; //will be recalculated next time.
        }

        public override int FilteredRowCount(TMasterDetailLink[] IsAmbiguous)
        {
            return RowCount;
        }
        #endregion

        internal SeatCreated SkillEvents
        {
            get
            {
                return ((CaptureStorage)TableData).ReturnType;
            }
        }

        internal string HttpSession
        {
            get
            {
                return ((CaptureStorage)TableData).FnDo3;
            }
        }

        internal int SpaRoom13
        {
            get
            {
                return ((CaptureStorage)TableData).BodyResult;
            }
        }
    }
}
