/*
 * Reads and writes the fields of fixed 128-byte records held in byte arrays, through static
 * helpers that take the record's offset in a larger buffer or through properties on one wrapped
 * record. Bytes 0–63 hold a UTF-16 name and byte 64 its byte length plus 2; bytes 66 and 67 hold
 * one-byte values; 68, 72 and 76 hold 32-bit integers; 116 and 120 hold 32-bit values. ClientBase
 * carries a name, three integers, both one-byte values and a record.
 */
using System;
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class LinkedResource
	{
		/// <summary>
		/// Size of one record; MultipleTags resets exactly this many bytes.
		/// </summary>
		internal const int JobMgr = 128;
		/// <summary>
		/// Held by reference, so the setters change the caller's array.
		/// </summary>
		internal byte[] InEquality;
		/// <summary>
		/// Copy of the value at offset 120 taken on construction; OldIndex writes it back before
		/// saving, so a change made only through ValueAsInt is overwritten there.
		/// </summary>
		internal long ParamTypes;

		internal LinkedResource(byte[] CreateDirs)
		{
			InEquality = CreateDirs;
			ParamTypes = ValueAsInt;
		}

		internal int IsInvalid
		{
			get
			{
				return GetPeopleXDoc(InEquality, 0);
			}
			set
			{
				// At most 62 bytes (31 UTF-16 chars), so the name plus a 2-byte terminator fits in
				// 64 bytes.
				if (value < 0 || value > 62) XlsMessages.ThrowException(XlsErr.ErrTooManyEntries, value, 62);
				InEquality[64] = (byte)(value + 2);
			}
		}

		internal string NElectrons
		{
			get { return BindOrderBy(InEquality, 0); }
			set
			{
				// The length is set before the bytes are written, so a name of 32 or more chars
				// throws without touching the buffer; shorter names are padded with NUL to fill
				// all 64 bytes.
				string name = value.PadRight(32, (char)0);
				IsInvalid = value.Length * 2;
				Encoding.Unicode.GetBytes(name, 0, name.Length, InEquality, 0);
			}
		}

		internal void OldIndex(Stream LinkedId)
		{
			ValueAsInt = ParamTypes;
			Sh.Write(LinkedId, InEquality, 0, InEquality.Length);
		}

		internal static int GetPeopleXDoc(byte[] ExampleUrl, int EmployerIds)
		{
			// A length byte outside 2–64 gives 0, so an unset entry reads as an empty name; a byte
			// of 10 gives 8 bytes, which is 4 chars.
			int dirlen = ExampleUrl[64 + EmployerIds];
			if (dirlen < 2 || dirlen > 64) return 0;
			return dirlen - 2;
		}
		internal static string BindOrderBy(byte[] TypeConverters, int IntoVariable)
		{
			return Encoding.Unicode.GetString(TypeConverters, IntoVariable, GetPeopleXDoc(TypeConverters, IntoVariable));
		}
		internal static Entity1 TrimFragment(byte[] BlogDate, int DatabaseReset)
		{
			return (Entity1)BlogDate[66 + DatabaseReset];
		}
		/// <summary>
		/// BitConverter reads in the machine's byte order, and the uint result is widened, so it is
		/// never negative.
		/// </summary>
		internal static long DetermineTopc(byte[] PropertyFunc,int ExpectedUser)
		{

			return BitConverter.ToUInt32(PropertyFunc, 116 + ExpectedUser);

		}
		/// <summary>
		/// Stores the low 32 bits little-endian and drops the rest, so 0x100000005 is stored as 5.
		/// </summary>
		internal static void ToFullUrl(byte[] ExternToken, int AgeSpecified, long AllTasks)
		{
			int off = 116 + AgeSpecified;
			unchecked
			{
				ExternToken[off + 0] = (byte)(AllTasks);
				ExternToken[off + 1] = (byte)(AllTasks >> 8);
				ExternToken[off + 2] = (byte)(AllTasks >> 16);
				ExternToken[off + 3] = (byte)(AllTasks >> 24);
			}
		}
		internal static long GetKeys(byte[] NoDefaultValue, int RatingSignals)
		{
			return BitConverter.ToUInt32(NoDefaultValue, 120 + RatingSignals);
		}
		internal static void RenderTile(byte[] RequestOptions, int FontColor, long DerivedPerson)
		{
			int off = 120 + FontColor;
			unchecked
			{
				RequestOptions[off + 0] = (byte)(DerivedPerson);
				RequestOptions[off + 1] = (byte)(DerivedPerson >> 8);
				RequestOptions[off + 2] = (byte)(DerivedPerson >> 16);
				RequestOptions[off + 3] = (byte)(DerivedPerson >> 24);
			}
		}
		/// <summary>
		/// Resets a record to its empty state: all zero except the integers at 68, 72 and 76, which
		/// become -1.
		/// </summary>
		internal static void MultipleTags(byte[] HandlerDef, int AggregateId)
		{
			Array.Clear(HandlerDef, AggregateId, 68);
			FlexCel.Core.LittleEndian.SetUInt32(HandlerDef, AggregateId + 68, -1L);
			FlexCel.Core.LittleEndian.SetUInt32(HandlerDef, AggregateId + 72, -1L);
			FlexCel.Core.LittleEndian.SetUInt32(HandlerDef, AggregateId + 76, -1L);
			Array.Clear(HandlerDef, AggregateId + 80, 48);
		}
		internal static int UpdateChooser(byte[] AmountChanged, int CurrentPolicy)
		{
			return FlexCel.Core.LittleEndian.GetInt32(AmountChanged, 68 + CurrentPolicy);
		}
		internal static void Uncache(byte[] IncludeLinks, int Member4, int Orderings)
		{
			FlexCel.Core.LittleEndian.SetUInt32(IncludeLinks, 68 + Member4, Orderings);
		}
		internal static int BindProperties(byte[] RequestCount, int IsInt32)
		{
			return FlexCel.Core.LittleEndian.GetInt32(RequestCount, 72 + IsInt32);
		}
		internal static void JobsResumed(byte[] StatusUrl, int IsDestructor, int ObjectsLoaded)
		{
			FlexCel.Core.LittleEndian.SetUInt32(StatusUrl, 72 + IsDestructor, ObjectsLoaded);
		}
		internal static int OnLogout(byte[] ChildNodes ,int JobStoreClass)
		{
			return FlexCel.Core.LittleEndian.GetInt32(ChildNodes, 76 + JobStoreClass);
		}
		internal static void WaitForResult(byte[] OuterSelector, int BodyOnly, int GrandChildInt)
		{
			FlexCel.Core.LittleEndian.SetUInt32(OuterSelector, 76 + BodyOnly, GrandChildInt);
		}
		internal static HttpEndSend ForwardToSkill(byte[] ByteValue, int FillText)
		{
			return (HttpEndSend)ByteValue[67 + FillText];
		}
		internal static void RegisterMember(byte[] OpCounters, int RootNamespace,HttpEndSend Occupied)
		{
			OpCounters[67 + RootNamespace] = (byte)Occupied;
		}
		internal Entity1 StringValue
		{
			get { return TrimFragment(InEquality,0); }
			set { InEquality[66] = (byte)value; }
		}
		internal long ConferenceDao
		{
			get { return DetermineTopc(InEquality ,0); }
			set { ToFullUrl(InEquality,0, value); }
		}
		internal long ValueAsInt
		{
			get { return GetKeys(InEquality, 0); }
			set { RenderTile(InEquality,0, value); }
		}
		internal int UserHeaders
		{
			get { return UpdateChooser(InEquality,0); }
			set { Uncache(InEquality, 0, value); }
		}
		internal int PaintBrushes
		{
			get { return BindProperties(InEquality,0); }
			set { JobsResumed(InEquality,0, value); }
		}
		internal int Producttitle
		{
			get { return OnLogout(InEquality,0); }
			set { WaitForResult(InEquality,0, value); }
		}
	}

	/// <summary>
	/// Plain holder of one record's decoded values; the constructor always starts Undefined as
	/// false.
	/// </summary>
	internal class ClientBase
	{
		internal string ParentAssembly;
		internal int JavaLegacy;
		internal int RequestHeaders;
		internal int Unloaded;
		internal bool Undefined;
		internal HttpEndSend FileWrapper;
		internal Entity1 SpacesPath;
		internal LinkedResource IsThis;

		internal ClientBase(string RunCommandFunc, int MetaWriteRole, int IndexBounds, int UserValidator, HttpEndSend LoginLinkText, Entity1 DocumentLength, LinkedResource ParameterCount)
		{
			ParentAssembly = RunCommandFunc;
			JavaLegacy = MetaWriteRole;
			RequestHeaders = IndexBounds;
			Unloaded = UserValidator;
			Undefined = false;
			FileWrapper = LoginLinkText;
			SpacesPath = DocumentLength;
			IsThis = ParameterCount;
		}
	}
}
