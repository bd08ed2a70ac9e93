/*
 * Decodes an object record lazily: each public getter first calls ProcessChar unless RecoveryMode
 * is set, so the bytes are parsed at most once and the results are kept in the private fields.
 * ProcessChar reads a kind code and, when enough bytes follow, an embedded stylesheet into a
 * TObjectProperties. The enum getters map that code, and GetModeMessage, SetTypeface and
 * SetFileSize turn the parsed line and fill styles into chart marker formatting.
 */
using System;
using FlexCel.Core;
using FlexCel.Axis;
using FlexCel.Drawing;
using FlexCel.Render;
using System.IO;

namespace FlexCel.XlsAdapter
{
	internal class DtoSubObject : FlexCel.Core.ButtonMixin
	{
		/// <summary>
		/// Set at the start of ProcessChar, so even data too short to parse is never examined
		/// again.
		/// </summary>
		private bool RecoveryMode;

		/// <summary>
		/// Kind code from position 12; a value not listed in a getter's switch goes to that
		/// switch's default.
		/// </summary>
		internal int TimeoutPeriod;
		/// <summary>
		/// ShowWrites and MissCount are true when the stylesheet gave no fill or no line style
		/// respectively, or when no stylesheet follows.
		/// </summary>
		private bool ShowWrites;
		private bool MissCount;
		/// <summary>
		/// Parsed stylesheet; null unless the data holds at least 25 bytes.
		/// </summary>
		private TObjectProperties TaskCount;

		#region Constructors
		public DtoSubObject(int Relations, byte[] SecurePassword, DebuggerObject PeopleCustom) : base(Relations, SecurePassword, PeopleCustom)
		{
		}

        #endregion


        public EventProperty EnqueueEvents(ExcelFile SessionHandle)
        {
            if (!RecoveryMode) ProcessChar(SessionHandle);
	switch (TimeoutPeriod)
	{
		case 0:
			return EventProperty.HeightSpinner;
		case 1:
			return EventProperty.ItemsControl;
		default:
			return EventProperty.ShowPrevious;
	}
}

        public TwoEndpoint HashPublicKey(ExcelFile IsPrimaryBlob)
        {
            if (!RecoveryMode) ProcessChar(IsPrimaryBlob);
	switch (TimeoutPeriod)
	{
		case 0:
			return TwoEndpoint.V11TypeUris;
		case 1:
			return TwoEndpoint.StdInStream;
		case 2:
			return TwoEndpoint.SourceCopy;
		case 3:
			return TwoEndpoint.Uimanager;
		default:
			return TwoEndpoint.CbBlock;
	}
}

        public NancyViewFile BeginResize(ExcelFile Street)
        {
            if (!RecoveryMode) ProcessChar(Street);
	switch (TimeoutPeriod)
	{
		case 0:
			return NancyViewFile.InvoicePayment;
		case 1:
			return NancyViewFile.PicasaWeb;
		case 2:
			return NancyViewFile.MapRaw;
		case 3:
			return NancyViewFile.NoEncryption;
		default:
			return NancyViewFile.AliasFormat;
	}
}



        public bool AutoMap(ExcelFile PlaParent)
        {
			if (!RecoveryMode) ProcessChar(PlaParent);
			return ShowWrites;
		}

        public bool OnPointPicked(ExcelFile SyncingFolder)
        {
			if (!RecoveryMode) ProcessChar(SyncingFolder);
			return MissCount;
		}

        public TObjectProperties SoftWait(ExcelFile IsExtracted)
        {
			if (!RecoveryMode) ProcessChar(IsExtracted);
			return TaskCount;
		}

		private void ProcessChar(ExcelFile SafePaths)
		{
			RecoveryMode = true;
            // With fewer than 16 bytes the defaults stay: code 0, both flags false and no
            // properties.
            if (DirtyBaseText.Length < 16) return; //nothing to process

			TimeoutPeriod = GetThisValue(12);
			ShowWrites = true;
            MissCount = true;
            TaskCount = null;

            if (DirtyBaseText.Length < 25) return; //no stylesheet

            int MyThresholdCheckTimer = GetThisValue(20);
            // Clamps the stored length to the bytes actually present after position 24; for
            // example, 100 bytes of data that claim 200 give a stream of 76 bytes.
            MyThresholdCheckTimer = Math.Min(DirtyBaseText.Length - 24, MyThresholdCheckTimer);

            using (Stream MyStyleSheetStream = new MemoryStream(DirtyBaseText, 24, MyThresholdCheckTimer))
            {
                using (MemberCache ParsedStyles = MemberCache.GetAliases(MyStyleSheetStream, false))
                {
                    ParsedStyles.Dominates();
                    BindingAuto A = new BindingAuto(ParsedStyles, SafePaths, null, null);
                    TaskCount = new TObjectProperties();
                    TaskCount.BindingMap = new TShapeProperties();
                    TaskCount.BindingMap.ShapeOptions = new TShapeOptionList();
                    A.PointInPolygon(TaskCount, RejectOrder.DeclaredKey);
                    ShowWrites = TaskCount.ShapeFill == null || TaskCount.ShapeFill.FillStyle == null;
                    MissCount = TaskCount.HalfUp == null || TaskCount.HalfUp.LineStyle == null;
                }
            }
        }

        internal TLineStyle GetModeMessage(ExcelFile SourceProjects)
        {
            // SoftWait runs the one-time parse; a null result covers both short data and a missing
            // stylesheet.
            if (SoftWait(SourceProjects) == null) return null;
            if (TaskCount.HalfUp == null) return null;
            return TaskCount.HalfUp.LineStyle;
        }

        internal TFillStyle SetTypeface(ExcelFile UnderlyingName)
        {
            if (SoftWait(UnderlyingName) == null) return null;
            if (TaskCount.DelegateType == null) return null;
            return TaskCount.DelegateType.GetFill(UnderlyingName);
        }
        /// <summary>
        /// Replaces the marker line and fill in BottomFrames with the record's styles; does nothing
        /// when BottomFrames is null or nothing was parsed.
        /// </summary>
        internal void SetFileSize(ChartSeriesMarkerOptions BottomFrames, ExcelFile NullableInt)
        {
            if (BottomFrames == null) return;
            if (SoftWait(NullableInt) == null) return;

            if (TaskCount.HalfUp != null)
            {
                TLineStyle MyDefaultLineStyle = GetModeMessage(NullableInt);
                if (MyDefaultLineStyle != null) BottomFrames.LineFormat = new ChartLineOptions(new TShapeLine(MyDefaultLineStyle != null, MyDefaultLineStyle));
            }

            if (TaskCount.DelegateType != null && TaskCount.DelegateType.HasFill)
            {
                // When both the existing marker fill and the record fill are pictures, the picture
                // data and Dpi come from the existing fill, while RotateWithShape, SourceRect and
                // FillMode come from the record; any other combination replaces the fill outright.
                if (BottomFrames.Fill != null && BottomFrames.Fill.FillStyleType == TFillStyleType.Blip && TaskCount.DelegateType.FillStyle.FillStyleType == TFillStyleType.Blip)
                {
                    TBlipFill bf = (TBlipFill)TaskCount.DelegateType.FillStyle;
                    TBlipFill bf2 = (TBlipFill)BottomFrames.Fill;
                    BottomFrames.Fill = new TBlipFill(bf2.Dpi, bf.RotateWithShape, new TBlip(bf2.Blip.CompressionState, bf2.Blip.PictureData, bf2.Blip.ImageFileName, bf2.Blip.ContentType, bf2.Blip.AddNewLayer, bf2.Blip.PartitionKey, bf2.Blip.IsCheckable, bf2.Blip.SVGBlip), bf.SourceRect, bf.FillMode);
                }
                else
                {
                    BottomFrames.Fill = TaskCount.DelegateType.FillStyle;
                }
            }
        }

        public bool GivenForm(byte[] FontHeight)
        {
			// Seeds the checksum with 0 and compares it with the value RemoveFolding returns for
			// position 16, cast to uint.
			return CodeReader.DrawBorder(0, FontHeight) == (uint)RemoveFolding(16);
		}

		
    }
}
