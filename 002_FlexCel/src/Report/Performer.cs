/*
 * Pairs a level with an object list; GetLeaseId queries the list at that level.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Report
{
internal struct Performer
{	
	internal Int32 TypeLevel;
	internal TExcelObjectList StateValid;

	/// <summary>
	/// Using the default struct constructor instead leaves StateValid null.
	/// </summary>
	internal Performer(Int32 ProjectItems)
	{
		TypeLevel = 0;
		StateValid = new TExcelObjectList(true);
	}

	internal Int64[] GetLeaseId()
	{
		return StateValid.IsEmptyString(TypeLevel);
	}

}}
