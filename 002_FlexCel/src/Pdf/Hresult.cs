/*
 * Gives byte and string access by absolute position to data held either whole in a DraftOrderItem
 * or in a stream read through one 65536-byte window. In stream mode each read first calls
 * FindTool, which reloads the window when the requested bytes are not in it. ExtraEmpty then holds
 * the window's start, and offsets passed to the buffer are relative to it. An instance made with
 * the parameterless constructor needs ScaleRectangle before any read.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf;

internal class Hresult
{
	private const int CntUsage = 65536;

	private DraftOrderItem InvalidGrant;

	private readonly bool GlobalMarkC;

	/// <summary>
	/// Absolute position of the window start; 0 when all the data is in memory.
	/// </summary>
	private long ExtraEmpty;

	private long IsLoop;

	private int EndLineKey;

	private Stream ReqStream;

	public int AllowOverflow => (int)IsLoop;

	public DraftOrderItem MaxLevel
	{
		get
		{
			if (!GlobalMarkC)
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			return InvalidGrant;
		}
	}

	public Hresult(DraftOrderItem Checkin)
	{
		InvalidGrant = Checkin;
		IsLoop = Checkin.LOGOUT;
		GlobalMarkC = true;
		ExtraEmpty = 0L;
	}

	public Hresult()
	{
		InvalidGrant = new DraftOrderItem(65536);
		GlobalMarkC = false;
		// Starting at 1 with an empty window makes the first FindTool call load, whatever position
		// is asked for.
		ExtraEmpty = 1L;
		EndLineKey = 0;
	}

	public void ScaleRectangle(Stream CrossStreet)
	{
		ReqStream = CrossStreet;
		IsLoop = ReqStream.Length;
		ExtraEmpty = 1L;
		EndLineKey = 0;
	}

	private void FindTool(long OnlyFor, int NextRowKey)
	{
		// The window is reused only when more than NextRowKey bytes remain after OnlyFor; e.g. a
		// window at 70000 holding 30000 bytes serves 10 bytes at 80000.
		if (ExtraEmpty <= OnlyFor && EndLineKey - (OnlyFor - ExtraEmpty) > NextRowKey)
		{
			return;
		}
		ReqStream.Seek(OnlyFor, SeekOrigin.Begin);
		EndLineKey = (int)Math.Min(65536L, IsLoop - OnlyFor);
		InvalidGrant.Error1599(ReqStream, EndLineKey);
		ExtraEmpty = OnlyFor;
		if (NextRowKey > EndLineKey)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}
	}

	public byte this[long MagicDate]
	{
		get
		{
			if (!GlobalMarkC)
			{
				FindTool(MagicDate, 1);
			}
			return InvalidGrant[MagicDate - ExtraEmpty];
		}
	}

	internal bool RunQasm(byte[] Before)
	{
		if (!GlobalMarkC)
		{
			FindTool(0L, Before.Length);
		}
		// In stream mode LOGOUT is the window size 65536, not the stream length.
		return InvalidGrant.LOGOUT > Before.Length && InvalidGrant.TestLength7(Before);
	}

	internal string ToSingle(long MappedType, int Indentation)
	{
		if (!GlobalMarkC)
		{
			FindTool(MappedType, Indentation);
		}
		return InvalidGrant.FatalTest((int)(MappedType - ExtraEmpty), Indentation);
	}

	internal void ParseStatement(Stream EncodedValue, int ChangeSets, int ErrorOutput)
	{
		Imports(ChangeSets, ErrorOutput, delegate(int NameList, int SomeField1)
		{
			InvalidGrant.MakeSafe(EncodedValue, NameList, SomeField1);
		});
	}

	private void Imports(int OnLabel, int ProgressDialog, System.Action<int, int> PaintBrushes)
	{
		int num = ProgressDialog;
		int num2 = OnLabel;
		while (num > 0)
		{
			// Stream mode splits the range into window-sized pieces, while in memory one piece
			// covers the whole range.
			int num3 = (GlobalMarkC ? num : Math.Min(num, 65536));
			if (!GlobalMarkC)
			{
				FindTool(num2, num3);
			}
			PaintBrushes((int)(num2 - ExtraEmpty), num3);
			num -= num3;
			num2 += num3;
		}
	}

	internal void WriteUndefined(DraftOrderItem RemoteUsername, int TimeDefault)
	{
		Imports(TimeDefault, (int)RemoteUsername.LOGOUT, delegate(int NeedLocation, int IsByReference)
		{
			// ExtraEmpty is read after FindTool has moved the window, so NeedLocation + ExtraEmpty
			// - TimeDefault is the piece's offset in RemoteUsername.
			RemoteUsername.MetastreamOf(InvalidGrant, NeedLocation, IsByReference, (int)(NeedLocation + ExtraEmpty - TimeDefault));
		});
	}
}
