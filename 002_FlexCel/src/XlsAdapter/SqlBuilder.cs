using System;
#if (FRAMEWORK30 || COMPACTFRAMEWORK || SILVERLIGHT || XAMARINIOS1 || XAMARINMAC0 || MONOANDROID1) && !METROSILVERLIGHT
using FlexCel.Render;
#else
#endif
using FlexCel.Core;
using FlexCel.XlsAdapter.Native;

namespace FlexCel.XlsAdapter
{
	internal class SqlBuilder: UnaryPixelOp
	{ 
		#region Constructors
		internal SqlBuilder(int pFormatCommandPointer, byte[] pCommandData, PendingEvent pStore): 
			base(pFormatCommandPointer, pCommandData, pStore)
		{
			if (EscapeFunction(0) != 0x600) XlsMessages.ThrowException(XlsErr.ErrInvalidVersion);
		}

		internal static SqlBuilder AddFolder(byte[] pSourceData)
		{
            if (FlexCel.Core.MetroImage.GenerateHmac(pSourceData, 2) == 5)return DispatchTo(4, -1);

			byte[] Command = (byte[])BasicData.Clone();
            FlexCel.Core.MetroImage.UnpackPointer(Command, 2, FlexCel.Core.MetroImage.GenerateHmac(pSourceData, 2));
			return new SqlBuilder(0x809, Command, null);
		}

		internal static SqlBuilder Relocate()
		{
			byte[] Command = (byte[])BasicData.Clone();
            FlexCel.Core.MetroImage.UnpackPointer(Command, 2 , 16);
			return new SqlBuilder(0x809, Command, null);
		}


		internal static SqlBuilder DispatchTo(int pFileFormat, int pBuild)
		{
			byte[] Command = (byte[])BasicData.Clone();
            if (pBuild > 0) FlexCel.Core.MetroImage.UnpackPointer(Command, 4, pBuild);
			if (pFileFormat == 5) Command[13] = 6; //Set version to excel 2010.
			if (pFileFormat >= 6)
			{
				if (pBuild >= 14420)
				{
					Command[13] = 8; //Set version to excel 2016.
					Command[10] = 0x02;
					Command[9] = (byte)(Command[9] & ~0xC0);
				}
				else
				{
					Command[13] = 7; //Set version to excel 2013.
					Command[10] = 0x01;
					Command[9] = (byte)(Command[9] | 0xC0);
				}
			}

			return new SqlBuilder(0x809, Command, null);
		}

		internal static SqlBuilder DeserializeId(FlexCel.Core.TSheetType pSheetType)
		{
			byte[] Command = (byte[])BasicData.Clone();
			switch (pSheetType)
			{
				case TSheetType.Worksheet:
				case TSheetType.Dialog:
				FlexCel.Core.MetroImage.UnpackPointer(Command, 2, 16);
					break;
				case TSheetType.Chart:
				FlexCel.Core.MetroImage.UnpackPointer(Command, 2, 32);
					break;
				case TSheetType.Macro:
				FlexCel.Core.MetroImage.UnpackPointer(Command, 2, 64);
					break;
			}
			return new SqlBuilder(0x809, Command, null);
		}

		#endregion

		#region Data
		private static readonly byte[] BasicData = new byte[] { 0x00, 0x06, 0x05, 0x00, 0xAA, 0x1F, 0xCD, 0x07, 0xC9, 0x00, 0x01, 0x00, 0x06, 0x04, 0x00, 0x00 };
		private static readonly byte[] Xls2003Extra = new byte[] { 0x1C, 0x20, 0xCD, 0x07, 0xC9, 0xC0, 0x00, 0x00, 0x06 };
		private static readonly byte[] Xls2003Type = new byte[] { 0x03 };
		private static readonly byte[] XlsNewExtra = new byte[] { 0xAA, 0x1F, 0xCD, 0x07, 0xC9, 0x00, 0x01, 0x00, 0x06 };
		private static readonly byte[] XlsNewType = new byte[] { 0x04 };
		#endregion

		#region Properties
		internal int HeaderTemplate
		{
			get {return EscapeFunction(0);}
		}
		internal int AfterRequest
		{
			get {return EscapeFunction(2);}
		}
		internal int Pooled
		{
			get {return EscapeFunction(4);}
		}
		internal FlexCel.Core.TExcelFileFormat MediaMixin2()
		{
				switch (GroupName[13])
				{
					case 0:
					case 1:
					case 2:
					case 3:
						return FlexCel.Core.TExcelFileFormat.v2003;

					case 4:
						return FlexCel.Core.TExcelFileFormat.v2007;

					case 6:
						return FlexCel.Core.TExcelFileFormat.v2010;

                    case 7:
                        return FlexCel.Core.TExcelFileFormat.v2013;

                    case 8:
                        return EscapeFunction(4) <= 16729 ? FlexCel.Core.TExcelFileFormat.v2016 : FlexCel.Core.TExcelFileFormat.v2023;


                    default:
						return TExcelFileFormat.v2023;
				}
		}

		#endregion
		#region Methods

		internal override void ReadDigit(PragmaCmd Writer, OutlineData SaveData, int Row)
		{
			if ((SaveData.SavedHomePath & TExcludedRecords.Version) != 0) return;

			byte[] VersionExtra, VersionType;
			if (SaveData.RequestFormat == TXlsBiffVersion.Excel2003)
			{
				VersionExtra = Xls2003Extra;
				VersionType = Xls2003Type;
			}
			else
			{
				VersionExtra = XlsNewExtra;
				VersionType = XlsNewType;
			}

            Writer.SplitName((ushort)(CShort), (ushort)GroupName.Length);
            Writer.StoreDurably(GroupName, 4);
            Writer.StoreDurably(VersionExtra, VersionExtra.Length);
            Writer.StoreDurably(VersionType, 1);
            Writer.GetParentName(GroupName, 14, GroupName.Length - 14);
		}

		internal override void RemoveOrThrow(MatcherHelpers Writer, int pFormatVersion, AFnImpl pFunction) 
		{
			base.RemoveOrThrow(Writer, pFormatVersion, pFunction);
			int BofType = AfterRequest;

			Writer.GetInnermost(9);
			Writer.GetPosition(271);
			Writer.GetPosition((ushort)BofType);
		}

        #endregion
    }
}
