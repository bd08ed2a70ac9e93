/*
 * Enum of codes listed out of numeric order; every member except Balanced, which is zero, has an
 * explicit value, and no two members share a value, so converting an int back to this enum yields
 * a single name.
 */
using System;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	internal enum IndexKeys
	{
		Balanced,
		/// <summary>
		/// 0x35 is 53, and Gen0Size's 0x37 is 55.
		/// </summary>
		IMPLICIT = 0x35,
		Gen0Size = 0x37,
		WithSuffix = 258 ,
		VboxOutputSpin = 259 ,
		TableCryptoKey = 260 ,
		Today = 261 ,
		ColumnStrProp1 = 262 ,
		HeartbeatInfo = 263 ,
		StartPoint = 264 ,
		Orders = 295 ,
		XsrfCookieName = 313 ,
		ServerBusy = 322 ,
		UtcNow = 329 ,
		AttributeUsage = 513 ,
		DeleteFile = 521 ,
		Tolerence = 529 ,
		FirstChance = 531 ,
		Undolist = 532 ,
		NotAcceptable = 544 ,
		WExtra = 552 ,
		DefaultPooled = 561 ,
		MaxAge = 564 ,
		TheFolder = 804,
		EndOfLine = 805 ,
		/// <summary>
		/// These six run from 522 to 527, between DeleteFile 521 and Tolerence 529, despite
		/// appearing after EndOfLine.
		/// </summary>
		ObjectPoolName = 522 ,
		UserAction = 523 ,
		Second = 524 ,
		AngleValue = 525 ,
		CbSavedRegs = 526 ,
		TypedByRef = 527 ,
		PasswordHash = 1040 ,
		MutableS = 1042 ,
		FlagOverride = 1045 ,
		TableTriggers = 1046 ,
		SpecialName = 1048 ,
		LogicalNot = 1049 ,
		InjectNodes = 1065 ,
		ReadSide = 1078 ,
		Deserialized = 1313 ,
		SlaveOk = 1336 ,
		Destination = 1352 ,
		JobField = 1051 ,
		BufferPool = 1055 ,
		PublicLink = 1564 ,
		Regions = 1565 ,
		/// <summary>
		/// 0x1E is 30, the smallest nonzero value.
		/// </summary>
		TmpComment = 0x1E ,
		CbStkMax = 2074 ,
		ExpanderLabel = 2851,
		DwMinor = 1574 ,
		Persistence = 298 ,
		FileKey = 299 ,
		RareFields = 300 ,
		BaseUriList = 301 ,
		InNsSym = 302 ,
		SystemVersion = 2071 ,
		OutputType = 2096 ,
		MaxPoolSize = 2338 ,
		Indexer = 2610 ,
		CbFrame = 3379 ,
		CurrentScope = 2368 ,
		SeqRange2 = 2881 ,
		ContrastEffect = 3907 ,
		LastResponse = 496 ,
		CurrentLM = 247 ,
		DbLock = 505 ,
		SnPdata = 762,
		UsersStream = 763 ,
		Conflict = 764 ,
		/// <summary>
		/// 0x6FF is 1791.
		/// </summary>
		ModelDto = 0x6FF
	}
}
