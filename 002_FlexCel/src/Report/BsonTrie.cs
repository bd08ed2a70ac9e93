/*
 * Holds a cell format either as an index into a workbook's format list or as a TFlxFormat object,
 * and fills in the missing half lazily from an ExcelFile.
 */
using System;
using FlexCel.XlsAdapter;
using FlexCel.Core;

namespace FlexCel.Report
{
internal class BsonTrie
{
	internal Int32 GenDelimeters;
	internal TFlxFormat PtMinTrackSize;
	internal TFlxApplyFormat CreateChunk;
	internal Boolean TcpPortDescr;
	internal Boolean EnumScope;

	internal BsonTrie(int Projects, TFlxApplyFormat ContainerType, bool CreateStream)
	{
		GenDelimeters = Projects;
		PtMinTrackSize = null;
		CreateChunk = ContainerType;
		TcpPortDescr = CreateStream;
		EnumScope = false;
	}

    internal BsonTrie(TFlxFormat Nester, TFlxApplyFormat IsExpired, Boolean Member6, Boolean StorageSize)
	{
		// An index of -1 marks the index as not known yet, so Repeat1 will add the format to the
		// file on first use.
		GenDelimeters = -1;
		PtMinTrackSize = Nester;
		CreateChunk = IsExpired;
		TcpPortDescr = Member6;
        EnumScope = StorageSize;
	}

	internal Int32 Repeat1(ExcelFile IsError)
	{
		// The format is added only once; the returned index is cached, so later calls with any
		// file return that same index.
		if (GenDelimeters < 0)
		{
			GenDelimeters = IsError.AddFormat(PtMinTrackSize);
		}

		return GenDelimeters;
	}

	internal TFlxFormat GetFileNameFor(ExcelFile ScriptPack)
	{
		// Fetches the format by index when only the index is known; the object is cached after the
		// first call.
		if (PtMinTrackSize == null)
		{
			PtMinTrackSize = ScriptPack.GetFormat(GenDelimeters);
		}

		return PtMinTrackSize;
	}

	internal Boolean GetPoints3()
	{
		// True when either form is known, meaning Repeat1 or GetFileNameFor can produce a result.
		return PtMinTrackSize != null || !(GenDelimeters < 0);
	}


}
}
