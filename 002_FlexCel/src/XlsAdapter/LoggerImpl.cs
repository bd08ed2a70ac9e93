/*
 * Holds the header/footer data, two flags, four double settings that start at -1.0, two optional
 * records and an Employee value. AtomHexDigit calls FindTool-style writers on them in a fixed
 * order. NDCTest1 adds up matching size terms for the same members. TestAddRange fills in defaults
 * where members are missing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using FlexCel.Core;
using FlexCel.Report;
using System.Runtime.InteropServices;

namespace FlexCel.XlsAdapter
{
	internal class LoggerImpl
	{
		#region Public Members
        public THeaderAndFooter Critical;
        public bool LoRange;
        public bool AcceptRanges;

		public double FromParameter;
		public double Modifications;
		public double OrderViewModel;
		public double BsonValue;
		public BsonSymbol Stopping;

        public ManualQueue TimeoutOffset;
        public Employee LiteralContent;
		#endregion

		#region ICloneable Members

        internal LoggerImpl CachedVarName(FakePolicy3 FooValueBar)
		{
			// MemberwiseClone copies every field as it stands, and then only Stopping and
			// TimeoutOffset are replaced with copies made through SearchWraps.
			LoggerImpl hfi = (LoggerImpl)MemberwiseClone();
            hfi.Stopping = (BsonSymbol)TheBuildMethod.SearchWraps(Stopping, FooValueBar);
            hfi.TimeoutOffset = (ManualQueue)TheBuildMethod.SearchWraps(TimeoutOffset, FooValueBar);

			return hfi;
		}
		#endregion

		public LoggerImpl()
		{
			// The four double settings start at -1.0, and LiteralContent starts at
			// Employee.Velocity.
			FromParameter = -1.0;
			Modifications = -1.0;
			OrderViewModel = -1.0;
			BsonValue = -1.0;
            LiteralContent = Employee.Velocity;

            Critical.ScaleWithDoc = true;
            TimeoutOffset = new ManualQueue();
		}

		#region IArchivable members
        internal void AtomHexDigit(JReMatcher ToFormat, CompletionData VolumeInfo, Guid VisualLines)
		{
            // Header and footer are written first, then the two flags, then the four doubles in
            // declaration order, then the optional parts, and finally Critical with VisualLines.
            ModuleReader.Test2Keys(ToFormat, DockingManager.NullStatement, Critical.DefaultHeader);
            ModuleReader.Test2Keys(ToFormat, DockingManager.CorProcess, Critical.DefaultFooter);
            QSimCNOT.EndUndoGroup(ToFormat, LoRange);
            RequestBase.GetAllUsers(ToFormat, AcceptRanges);
			StringCrypto.BeforeTest(ToFormat, FromParameter);
			BadDest.Rebuild(ToFormat, Modifications);
			LinearBase.TestAllNulls(ToFormat, OrderViewModel);
			CommonSteps.ScrollToEnd(ToFormat, BsonValue);
            // Null records are skipped. LiteralContent is written only when it differs from
            // Employee.Velocity.
            if (Stopping != null) Stopping.FindTool(ToFormat, VolumeInfo, 0);
            if (TimeoutOffset != null) TimeoutOffset.FindTool(ToFormat, VolumeInfo, 0);
            if (LiteralContent != Employee.Velocity) CacheHelpers.SkipFormatter(ToFormat, LiteralContent);
			AMB_ModeConsts.HasElementType(ToFormat, VisualLines, Critical);
		}
		#endregion

        #region IFormulaElement members
        internal int NDCTest1()
        {
            // The checked sum throws OverflowException past int range, and null optional records
            // add 0.
            return checked(ModuleReader.ExpandUrls(Critical.DefaultHeader) +
                ModuleReader.ExpandUrls(Critical.DefaultFooter) +
                VBDemo.ShouldRetry() +
                VBDemo.ShouldRetry() +
                CSharp718.ResolveSizeOf(FromParameter) +
                CSharp718.ResolveSizeOf(Modifications) +
                CSharp718.ResolveSizeOf(OrderViewModel) +
                CSharp718.ResolveSizeOf(BsonValue) +
                (Stopping == null ? 0 : Stopping.GetIntProperty()) +
                (TimeoutOffset == null ? 0 : TimeoutOffset.GetIntProperty()) +
                CacheHelpers.IsIndexValid(LiteralContent) +
                AMB_ModeConsts.CredRead(Critical));
        }
        #endregion

        internal void TestAddRange(bool MaxValueCount)
        {
            
            // A missing TimeoutOffset is created here.
            if (TimeoutOffset == null) TimeoutOffset = new ManualQueue();
            // LiteralContent becomes CryptoConfig only when MaxValueCount is true and it still
            // holds the Velocity default; any other value is kept.
            if (MaxValueCount && LiteralContent == Employee.Velocity)
            {
                LiteralContent = Employee.CryptoConfig;
            }
        }
    }

}
