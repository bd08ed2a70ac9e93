/*
 * Defines small record-level building blocks. StateMachine reads and writes little-endian fields
 * in an 8-byte header. Department and TryFinally are plain holders of shared collaborators that
 * get passed into constructors. ReplDelegate extends HardEncoder with a raw byte payload of
 * WrappedObject bytes, which it copies, measures, compares and writes in chunks.
 */
using System;

namespace FlexCel.XlsAdapter
{
#region StateMachine

internal class StateMachine
{
	private readonly byte[] data;

	internal StateMachine()
	{
		data = new byte[8];
	}

	/// <summary>
	/// Keeps the caller's array itself, so later writes through the setters change that array.
	/// </summary>
	internal StateMachine(byte[] value)
	{
		data = value;
	}

	internal StateMachine(int first, int second, long third)
	{
		data = new byte[8];
		HasVariables = first;
		BestFriend = second;
		OutputFiles = third;
	}

	/// <summary>
	/// Returns the backing array itself, not a copy.
	/// </summary>
	internal byte[] HasBody
	{
		get
		{
			return data;
		}
	}

	/// <summary>
	/// Unsigned 16-bit value at bytes 0 and 1.
	/// </summary>
	internal int HasVariables
	{
		get
		{
			return FlexCel.Core.LittleEndian.GetUInt16(data, 0);
		}
		set
		{
			FlexCel.Core.LittleEndian.SetUInt16(data, 0, value);
		}
	}

	/// <summary>
	/// Unsigned 16-bit value at bytes 2 and 3.
	/// </summary>
	internal int BestFriend
	{
		get
		{
			return FlexCel.Core.LittleEndian.GetUInt16(data, 2);
		}
		set
		{
			FlexCel.Core.LittleEndian.SetUInt16(data, 2, value);
		}
	}

	/// <summary>
	/// Unsigned 32-bit value at bytes 4 to 7, held in a long so the full unsigned range fits.
	/// </summary>
	internal long OutputFiles
	{
		get
		{
			return FlexCel.Core.LittleEndian.GetUInt32(data, 4);
		}
		set
		{
			FlexCel.Core.LittleEndian.SetUInt32(data, 4, value);
		}
	}

	internal int IncludeNdc
	{
		get
		{
			return data.Length;
		}
	}
}

#endregion

#region Department

internal class Department
{
	internal int IoIncomplete;

	[FlexCel.Core.Borrower()]
	internal FermionTerm VECTOR;

	[FlexCel.Core.Borrower()]
	internal UrlHelper Isvolatile;

	[FlexCel.Core.Borrower()]
	internal CeilFunction JobFiles;

	internal FooResolver TestMode;

	internal ImageMetadata ArgumentCount;

	internal FieldFill InactiveCode;

	internal SimpleCommand ETXBUFFER;

	internal TextAlignment WrapNoEncrypt;

	internal MisfireExample VnodeState;

	internal Department()
	{
	}

	/// <summary>
	/// The misfire argument goes to VnodeState and the alignment argument to WrapNoEncrypt, even
	/// though the parameter list orders them the other way.
	/// </summary>
	internal Department(int maximumSize, FermionTerm term, UrlHelper urlHelper, CeilFunction ceilFunction, FooResolver resolver, ImageMetadata imageMetadata, FieldFill fieldFill, SimpleCommand command, MisfireExample misfire, TextAlignment alignment)
	{
		IoIncomplete = maximumSize;
		VECTOR = term;
		Isvolatile = urlHelper;
		JobFiles = ceilFunction;
		TestMode = resolver;
		ArgumentCount = imageMetadata;
		InactiveCode = fieldFill;
		ETXBUFFER = command;
		WrapNoEncrypt = alignment;
		VnodeState = misfire;
	}
}

#endregion

#region TryFinally

internal class TryFinally
{
	[FlexCel.Core.Borrower()]
	internal NuGetPack LazyCollection;

	[FlexCel.Core.Borrower()]
	internal BinderWrapper NameDefault;

	public TryFinally()
	{
	}
}

#endregion

#region ReplDelegate

internal class ReplDelegate: HardEncoder
{
	protected byte[] UserOnly;

	internal ReplDelegate(StateMachine header, TryFinally info, Department department, NewsSkillState state)
		: 
		base(header, info, department, state)
	{
		// The payload is sized from WrappedObject, which the base constructor has set by this
		// point.
		UserOnly = new byte[WrappedObject];
	}

	protected override HardEncoder ThrowException(int firstIndex, int secondIndex, Department department, TryFinally info, MvxImageCache cache)
	{
		ReplDelegate result = (ReplDelegate)base.ThrowException(firstIndex, secondIndex, department, info, cache);
		if (UserOnly != null)
		{
			// Copies the payload so the copy and the original do not share one buffer.
			result.UserOnly = (byte[])UserOnly.Clone();
		}
		return result;
	}

	internal override byte[] AddDefine()
	{
		return UserOnly;
	}

	/// <summary>
	/// Incoming bytes are ignored; the payload only changes through GetContructor or a clone.
	/// </summary>
	internal override void SetConsoleMode(byte[] value)
	{
	}

	internal override void AddMethod(PlainStylizer writer, ProdTypeB target, DomainImplB position)
	{
		base.AddMethod(writer, target, position);
		// Writes the payload in chunks that fit the space left, calling PurgeDocuments before each
		// one. For example, with WrappedObject 10 and 4 bytes free each time, the writes cover
		// bytes 0 to 3, then 4 to 7, then 8 to 9.
		if (WrappedObject > 0)
		{
			int remaining = WrappedObject;
			while (remaining > position.FindAs() - writer.SampleSize)
			{
				int chunk = (int)(position.FindAs() - writer.SampleSize);
				HardEncoder.PurgeDocuments(writer, target, position);
				writer.AssertRegister(UserOnly, WrappedObject - remaining, chunk);
				remaining -= chunk;
			}
			HardEncoder.PurgeDocuments(writer, target, position);
			writer.AssertRegister(UserOnly, WrappedObject - remaining, remaining);
		}
	}

	internal override long Test3436()
	{
		// The total size adds the payload length to the base size.
		return base.Test3436() + WrappedObject;
	}

	internal override void InContext(FlexCel.Core.ExcelFile workbook, ref int offset, ref int length, ref int count, DomainImplB position, int start, int end)
	{
		base.InContext(workbook, ref offset, ref length, ref count, position, start, end);
		// Passes the total size minus 8 on to DrawFoldLines.
		HardEncoder.DrawFoldLines(ref offset, (int)(Test3436() - 8L), ref length, position, start, end);
	}

	internal override int CreateViews(HardEncoder other)
	{
		// Only when the base comparison is a tie are the payload bytes compared one by one; the
		// first differing byte decides the order. The loop assumes the other payload is at least
		// WrappedObject bytes long.
		int result = base.CreateViews(other);
		if (result == 0 && UserOnly != null)
		{
			for (int i = 0; i < WrappedObject; i++)
			{
				result = UserOnly[i].CompareTo(((ReplDelegate)other).UserOnly[i]);
				if (result != 0)
				{
					return result;
				}
			}
		}
		return result;
	}

	internal void GetContructor()
	{
		if (UserOnly == null)
		{
			return;
		}
		// Zeroes the payload in place and keeps its length.
		Array.Clear(UserOnly, 0, UserOnly.Length);
	}
}

#endregion
}
