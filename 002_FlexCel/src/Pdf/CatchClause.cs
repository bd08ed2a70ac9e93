/*
 * Keeps a PDF cross-reference list indexed by object number minus one. Numbers are reserved first
 * (TestMin, RouteWhatever), each entry is filled once its object is placed (ReadComment,
 * TransferToCall), and the list is then written either as a text xref table (Process32First) or as
 * an xref stream object (HandleWShown). Every writer throws an internal error if a reserved entry
 * is still unfilled.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Class created to write XrefStreams.
	/// </summary>
	internal class CatchClause : SeatTypeName
	{
		/// <summary>
		/// Entry i is object i+1; -1 marks a number that is reserved but not yet placed.
		/// </summary>
		private readonly List<RpcTypes> ProcessEvent;
		private long Disposable;

		internal CatchClause()
		{
			ProcessEvent = new List<RpcTypes>();
		}

		#region internal methods

		/// <summary>
		/// Reserves a new object number and returns it.
		/// </summary>
		internal int TestMin()
		{
			// The count is read after the add, so the first call returns 1.
			ProcessEvent.Add(new RpcTypes(-1));
			return ProcessEvent.Count;
		}

		/// <summary>
		/// Reserves a number of object numbers and returns the first one.
		/// </summary>
		internal int RouteWhatever(int OptAttributes)
		{
			// With 4 entries and OptAttributes 3, objects 5 to 7 are added and 5 is returned; zero
			// or less reserves nothing.
			if (OptAttributes <= 0) return -1;
			int RetVal = ProcessEvent.Count;
			for (int i = 0; i < OptAttributes; i++) ProcessEvent.Add(new RpcTypes(-1));
			return RetVal + 1;
		}

		internal void ReadComment(int CurrentExtents, ComponentDTO SafePaths)
		{
			ProcessEvent[CurrentExtents - 1] = new RpcTypes(SafePaths.PagePos);
		}

		internal void TransferToCall(int BirthYear, int SUCCEEDED, int NewRangeStop)
		{
			ProcessEvent[BirthYear - 1] = new RpcTypes((long)SUCCEEDED, (byte)NewRangeStop);
		}

		public long IsFire
		{
			get
			{
				return Disposable;
			}
		}

		public int SliceOffset
		{
			get
			{
				return ProcessEvent.Count;
			}
		}
		#endregion

		private int TestDelete(long EscChar)
		{
			// The bounds are strict: 65534 takes 2 bytes, 65535 takes 4, and 4294967295 or more
			// takes 8.
			if (EscChar < 65535)
			{
				return 2;
			}
			if (EscChar < 4294967295)
			{
				return 4;
			}
			return 8;
		}

		private byte[] EndOfLine5(bool HandleSize, int DirectlyToMe)
		{
			if (HandleSize) return FromBgra(DirectlyToMe);
			return LineInserted(DirectlyToMe);
		}

		private byte[] LineInserted(int IoTHubDeviceId)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// Zero row for free object 0, 1 + width + 1 bytes long to match W [1 width 1].
				for (int i = 0; i < IoTHubDeviceId + 2; i++) ms.WriteByte(0);

				int len = ProcessEvent.Count;
				for (int i = 0; i < len; i++)
				{
					if (ProcessEvent[i].WordUtilRaw < 0)
					{
						PdfMessages.ThrowException(PdfErr.ErrInternal);
					}
					// Type byte 2 for entries flagged EndTimeOfDay, else 1.
					if (ProcessEvent[i].EndTimeOfDay) ms.WriteByte(2);
					else ms.WriteByte(1);

					ms.Write(DeleteMessage(ProcessEvent[i].WordUtilRaw, IoTHubDeviceId), 0, IoTHubDeviceId);
					ms.WriteByte(ProcessEvent[i].BInheritHandle);
				}
				return ms.ToArray();
			}
		}

		private byte[] FromBgra(int FirstRecord)
		{

			byte[] OneBuf = new byte[1]{0};
			byte[] TwoBuf = new byte[1]{1};
			byte[] ThreeBuf = new byte[1]{2};
			using (SqlQuery tb = new SqlQuery())
			using(MemoryStream ms = new MemoryStream())
			{
				// Builds the same rows as LineInserted, passed through the compressor tb, which is
				// finished by GetInterfaces before ms is read.
				tb.Parenthesized();


				int len = ProcessEvent.Count;
                tb.CopyStream(new byte[FirstRecord + 2], 0, ms);//header

                for (int i = 0; i < len; i++)
				{
					if (ProcessEvent[i].WordUtilRaw < 0)
					{
						PdfMessages.ThrowException(PdfErr.ErrInternal);
					}
					if (ProcessEvent[i].EndTimeOfDay) tb.WrapMessage(ThreeBuf, 0, 1, ms);
					else tb.WrapMessage(TwoBuf, 0, 1, ms);

					tb.WrapMessage(DeleteMessage(ProcessEvent[i].WordUtilRaw, FirstRecord), 0, FirstRecord, ms);
					OneBuf[0] = ProcessEvent[i].BInheritHandle;
					tb.WrapMessage(OneBuf, 0, 1, ms);
				}

				tb.GetInterfaces(ms);
				return ms.ToArray();
			}
		}

		private byte[] DeleteMessage(long SecureTcpPort, int RegularExit)
		{
			byte[] res = new byte[RegularExit];

			for (int i = 0; i < RegularExit; i++)
			{
				// Big-endian, keeping only the low bytes: 0x012345 with width 2 gives {0x23,
				// 0x45}.
				res[RegularExit - i - 1] = (byte)(SecureTcpPort >> (i * 8));
			}
			return res;
		}

		internal void Process32First(ComponentDTO DatetimeV2)
		{
			Disposable = DatetimeV2.PagePos;
			const string IlNameCaptionPrefix = " 00000 n ";

            SeatsReserved.DeleteFold2(DatetimeV2, TGsubTable.IsVisible(TPdfToken.XRef));
			// One subsection starting at object 0, so the count includes the free entry: 7 stored
			// entries give "0 8".
			SeatsReserved.DeleteFold2(DatetimeV2, "0 " + (ProcessEvent.Count + 1).ToString(CultureInfo.InvariantCulture));
			int NumObjs = ProcessEvent.Count;
			SeatsReserved.DeleteFold2(DatetimeV2, "0000000000 65535 f ");
			for (int i = 0; i < NumObjs; i++)
			{
				if (ProcessEvent[i].WordUtilRaw < 0)
				{
					PdfMessages.ThrowException(PdfErr.ErrInternal);
				}
				SeatsReserved.DeleteFold2(DatetimeV2, ProcessEvent[i].WordUtilRaw.ToString("0000000000", CultureInfo.InvariantCulture) + IlNameCaptionPrefix);
			}

		}

		/// <summary>
		/// Writes all the xref stream to the output file.
		/// </summary>
		internal void HandleWShown(ComponentDTO ShowTitleBar, bool BaseClassValue, int Chrome, int RoomType, string OnceOnly)
		{
			Disposable = ShowTitleBar.PagePos;
			// Its own number is reserved before the rows are built, so its entry must be filled by
			// then or EndOfLine5 throws.
			int LocationId = TestMin();

            GeneralDTO.Test0x0x0(this, ShowTitleBar, LocationId); //1 0 obj<</Type /XRef
            AQueryClause.RegisterLocal(ShowTitleBar);
			AQueryClause.IsComAttribute(ShowTitleBar, TPdfToken.TypeName, TPdfToken.XRefName);
			PUTAttribute.IndexerSetter(ShowTitleBar, this, 1, Chrome, RoomType, OnceOnly);
			// If the last entry not flagged EndTimeOfDay holds 70000, IntWidth is 4 and W becomes
			// [1 4 1].
			int IntWidth = GetDefaultSize();
			AQueryClause.IntersectWith(ShowTitleBar, TPdfToken.WName, TGsubTable.IsVisible(TPdfToken.OpenArray) + "1 " + IntWidth.ToString(CultureInfo.InvariantCulture) + " 1" + TGsubTable.IsVisible(TPdfToken.CloseArray));

            byte[] TagValue = EndOfLine5(BaseClassValue, IntWidth);

			AQueryClause.TryGetIndex(ShowTitleBar, TPdfToken.LengthName, TagValue.Length);
            if (BaseClassValue) AuthModule.LineUp2(ShowTitleBar);
            AQueryClause.FindMembers(ShowTitleBar);

            AuthModule.InvokeCallback(ShowTitleBar); //stream
			bool RememberAes = ShowTitleBar.ResponseText;
			try
			{
				// Turning ResponseText off ends writer-level compression, so the already final
				// TagValue is not compressed twice; finally restores the earlier mode.
				ShowTitleBar.ResponseText = false;
				ShowTitleBar.FindTreeNode(TagValue);
			}
			finally
			{
				ShowTitleBar.ResponseText = RememberAes;
			}
			AuthModule.AddBlockMap(ShowTitleBar);

            GeneralDTO.CreatePointer(ShowTitleBar);
			PUTAttribute.TraceWindow(ShowTitleBar, this);
		}

		private int GetDefaultSize()
		{
			// Falls back to 2 when every entry is flagged EndTimeOfDay or the list is empty.
			for (int i = ProcessEvent.Count - 1; i >= 0; i --)
			{
				if (!ProcessEvent[i].EndTimeOfDay) 
					return TestDelete(ProcessEvent[i].WordUtilRaw);
			}
			return 2;
		}
	}
}
