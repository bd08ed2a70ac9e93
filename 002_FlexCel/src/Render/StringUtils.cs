using System;
#if(WPF)
using Brush = FlexCel.Core.TUIBrush;
using Color = FlexCel.Core.TUIColor;
using Font = FlexCel.Core.TUIFont;
using Point = FlexCel.Core.TUIPoint;
using PointF = FlexCel.Core.TUIPointF;
using Rectangle = FlexCel.Core.TUIRectangle;
using Pen = FlexCel.Core.TUIPen;
#else
using FlexCel.Drawing;
using FlexCel.Pdf;
using System.Drawing;
using System.Drawing.Imaging;
#endif


using FlexCel.Core;

namespace FlexCel.Render 
{
	internal class StringUtils : BsonBinaryData
	{
		#region inherited rendering region
		public StringUtils(GroupBy MyCollection, ExcelFile InnerText, TShapeProperties IsInt64, SettingsModel ScheduledAt, TUIRectangle CreatedOnUtc, double IsArbiterOnly, TClippingStyle EpochNumber)
			: base(MyCollection, InnerText, IsInt64, ScheduledAt, CreatedOnUtc, IsArbiterOnly, EpochNumber) {}
		#endregion

		internal static string VerifyISeqCons(TShapeProperties SqlServer)
		{
			if (SqlServer.ShapeOptions == null) return string.Empty;
			string JceList = SqlServer.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
			if (JceList != null) return JceList;
			JceList = SqlServer.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
			return JceList ?? string.Empty;
		}

		internal static TUIFont GetAliasOrName(TShapeProperties OnExpression, out TUITextDecoration CairoColor)
		{
			if (OnExpression.ShapeOptions == null)
			{
				CairoColor = new TUITextDecoration();
				return TUIFont.Create("Arial", 10);
			}
			double DsnOutput = OnExpression.ShapeOptions.As1616(TShapeOption.gtextSize, 36);
			string CookieDomain = OnExpression.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");
			TUIFontStyle GetKeyResolution = TUIFontStyle.Regular;
				if (OnExpression.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5)) GetKeyResolution |= TUIFontStyle.Bold;
				if (OnExpression.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4)) GetKeyResolution |= TUIFontStyle.Italic;
			TUIUnderline UrlReentrant = TUIUnderline.None;
			if (OnExpression.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 3)) UrlReentrant = TUIUnderline.Single;
			TUIStrikeout SamListed = TUIStrikeout.None;
			if (OnExpression.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 0)) SamListed = TUIStrikeout.Single;
			CairoColor = new TUITextDecoration(UrlReentrant, SamListed);
			return ExcelFont.CreateFont(CookieDomain, DsnOutput, GetKeyResolution);
		}

		internal void RotateImage180()
		{
			string DestinationDirectory = VerifyISeqCons(IpDefault);
			if (DestinationDirectory == null) return;
			DestinationDirectory = DestinationDirectory.Replace("\n", string.Empty);
			string[] ChatChannel = DestinationDirectory.Split('\r');
			if (ChatChannel == null || ChatChannel.Length == 0) return;
			int LastName = ChatChannel[ChatChannel.Length - 1].Length == 0 ? ChatChannel.Length - 1 : ChatChannel.Length;
			if (LastName <= 0) return;
			TUITextDecoration ListsLineCount;
			using (TUIFont ClassesCannotBeStatic = GetAliasOrName(IpDefault, out ListsLineCount))
			{
				using (TUIPen NonSharedState = ModifyStack())
				{
					IsVirtual.FindIdProperty();
					try
					{
						double StatementOptions = IsVirtual.Array2(ClassesCannotBeStatic);
						TUISize[] ExtractCookies = new TUISize[LastName];
						ExtractCookies[0] = IsVirtual.TryGetResult(new UrlStatus((TRichString)ChatChannel[0], TFlxReadingOrder.Context), ClassesCannotBeStatic, null);
						ExtractCookies[0].Height -= StatementOptions;
						TUISize ClassicFilterStrings = ExtractCookies[0];
						for (int Border = 1; Border < LastName; Border++)
						{
							ExtractCookies[Border] = IsVirtual.TryGetResult(new UrlStatus((TRichString)ChatChannel[Border], TFlxReadingOrder.Context), ClassesCannotBeStatic, null);
							if (ExtractCookies[Border].Width > ClassicFilterStrings.Width) ClassicFilterStrings.Width = ExtractCookies[Border].Width;
							ClassicFilterStrings.Height += ExtractCookies[Border].Height;
						}
						if (ClassicFilterStrings.Width <= 0 || ClassicFilterStrings.Height <= 0 || WuQuantizer.Width <= 0 || WuQuantizer.Height <= 0) return;
						double FlattenedDefine = WuQuantizer.Width / ClassicFilterStrings.Width;
						double TagSelector = WuQuantizer.Height / ClassicFilterStrings.Height;
						IsVirtual.TestComparing(FlattenedDefine, TagSelector);
						using (TUIBrush LockerMap = BuildCreator(IsVirtual, SocketTimeout, new TUIRectangle(WuQuantizer.Left / FlattenedDefine, WuQuantizer.Top / TagSelector, ClassicFilterStrings.Width, ClassicFilterStrings.Height), IpDefault, IsSingleProc, ClrNamespace, false, Migrator.DependsOn))
						{
							double ColumnIds = StatementOptions;
							for (int VarExpr = 0; VarExpr < LastName; VarExpr++)
							{
								ColumnIds += ExtractCookies[VarExpr].Height;
								double IsGlobal1 = (ClassicFilterStrings.Width - ExtractCookies[VarExpr].Width) / 2;
								double ExcelVersions = WuQuantizer.Left / FlattenedDefine + IsGlobal1;
								IsVirtual.WriteMembers(new UrlStatus((TRichString)ChatChannel[VarExpr], TFlxReadingOrder.Context), ClassesCannotBeStatic, ListsLineCount, NonSharedState, LockerMap, ref ExcelVersions, WuQuantizer.Top / TagSelector + ColumnIds, false, ExtractCookies[VarExpr].Width, null);
							}
						}
					}
					finally
					{
						IsVirtual.SetWithBuffer();
					}
				}
			}

		}

	}
}
