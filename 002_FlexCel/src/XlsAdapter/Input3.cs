/*
 * Wraps a byte buffer, by default eight zero bytes, and exposes three numbers stored at byte
 * offsets 0, 2 and 4 through the OpenInput read and write helpers.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class Input3
{
	private readonly byte[] data;

	internal Input3()
	{
		this.data = new byte[8];
	}

	/// <summary>
	/// Uses the given array itself, so property writes change it and JumpList returns that same
	/// array.
	/// </summary>
	internal Input3(byte[] aData)
	{
		this.data = aData;
	}

	internal Input3(int first, int second, long third)
	{
		this.data = new byte[8];

		this.PairwiseUnique = first;
		this.FooterView = second;
		this.BaseMarkTask = third;
	}

	internal byte[] JumpList => this.data;

	internal int PairwiseUnique
	{
		get
		{
			return OpenInput.MarkAsReserved(this.data, 0);
		}
		set
		{
			OpenInput.NewOid(this.data, 0, value);
		}
	}

	internal int FooterView
	{
		get
		{
			return OpenInput.MarkAsReserved(this.data, 2);
		}
		set
		{
			OpenInput.NewOid(this.data, 2, value);
		}
	}

	internal long BaseMarkTask
	{
		get
		{
			return OpenInput.IsTestMethod(this.data, 4);
		}
		set
		{
			OpenInput.VerifyString(this.data, 4, value);
		}
	}

	internal int NotIgnored => this.data.Length;
}
