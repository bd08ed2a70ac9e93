/*
 * Reads and checks the fixed 76-byte start of a sector-based file header and exposes its fields.
 * The constructor checks an 8-byte signature and a sector shift of 9 or 12, then caches the shift,
 * the sector size and one more field. Most properties read or write 4-byte values directly in the
 * NoSpec buffer, so setters change what GetDbPathHash later writes. TestInstance turns a sector
 * number into an absolute stream offset.
 */
using System.IO;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	internal class OptionOrigin
	{
		/// <summary>
		/// Set when the stream is too short or the signature does not match and the caller allowed
		/// that; the instance then has no shift, sector size or cached field.
		/// </summary>
		internal bool ThreadCount = false;

		internal byte[] NoSpec;
		private readonly byte[] Ifaces = new byte[]{0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1};

		internal OptionOrigin(Stream WasDisposed, bool NewPassword)
		{
			// Header offsets are counted from where the stream is positioned now, not from its
			// start.
			MockModule1 = WasDisposed.Position;

			NoSpec = new byte[76];
			if (checked(WasDisposed.Length - MockModule1) < NoSpec.Length)
			{
				if (NewPassword) { ThreadCount = true; return; }
				throw new IOException(XlsMessages.GetString(XlsErr.ErrFileIsNotXLS));
			}

			Sh.Read(WasDisposed, NoSpec, 0, NoSpec.Length, false);

			if (!ReadTag(NoSpec, Ifaces, Ifaces.Length))
			{
				if (NewPassword) { ThreadCount = true; return; }
				throw new IOException(XlsMessages.GetString(XlsErr.ErrFileIsNotXLS));
			}

			// Only a sector shift of 9 or 12 passes, which gives sectors of 512 or 4096 bytes.
			int SectorShift = Shopping;
			if (SectorShift != 9 && SectorShift != 12)
				throw new IOException(XlsMessages.GetString(XlsErr.ErrExcelInvalid));

			NewlineChars = SectorShift;
			DataGrid = CurrentView;
			ToAppend = ActiveDocument;
		}

		internal void GetDbPathHash(Stream SpaRoom15)
		{
			Sh.Write(SpaRoom15, NoSpec, 0, NoSpec.Length);
		}

		private static bool ReadTag(byte[] CanPage, byte[] IsRecording, int FooterView)
		{
			for (int i = 0; i < FooterView; i = checked(i + 1))
				if (CanPage[i] != IsRecording[i])
					return false;
			return true;
		}
		/// <summary>
		/// Log2 of the number of 4-byte entries per sector, the same value as
		/// CObjectId.EnumProperties.
		/// </summary>
		internal int ObjectEvents()
		{
			return checked(NewlineChars - 2);
		}

		/// <summary>
		/// Sector n starts after a 512-byte header counted from MockModule1: with shift 9 and start
		/// 0, sector 3 is at 3*512+512 = 2048.
		/// </summary>
		internal long TestInstance(long RawJson)
		{
			return checked((RawJson << NewlineChars) + 512 + MockModule1);
		}
		
		/// <summary>
		/// Same arithmetic as TestInstance, but with a base given by the caller instead of
		/// MockModule1.
		/// </summary>
		internal long RaiseChanged(long AcceptEncoding, long StringC)
		{
			return checked((AcceptEncoding << NewlineChars) + 512 + StringC);
		}

		internal const int StartButton = 0x200;

		private int Shopping
		{
			get{return FlexCel.Core.ChildDto.GetAndSet(NoSpec, 30);}
		}

		/// <summary>
		/// Sector size from the shift: 512 for 9, 4096 for 12.
		/// </summary>
		private uint CurrentView
		{
			get {return unchecked((uint)(1 << Shopping));}
		}

		internal int GitCommitId
		{
			get {return FlexCel.Core.ChildDto.GetAndSet(NoSpec, 32);}
		}

		/// <summary>
		/// Same power-of-two size, taken from the value at offset 32, which the constructor does
		/// not check.
		/// </summary>
		internal uint Information
		{
			get {return unchecked((uint)(1 << GitCommitId));}
		}

		internal uint GroupByAlias
		{
			get {return checked((uint)FlexCel.Core.ChildDto.TestCredential(NoSpec, 40));}
			set {FlexCel.Core.ChildDto.AddAfterSelf(NoSpec, 40, value);}
		}

		internal uint Sparkplugs
		{
			get {return checked((uint)FlexCel.Core.ChildDto.TestCredential(NoSpec, 44));}
			set {FlexCel.Core.ChildDto.AddAfterSelf(NoSpec, 44, value);}
		}

		internal uint Member1
		{
			get {return checked((uint)FlexCel.Core.ChildDto.TestCredential(NoSpec, 48));}
			set {FlexCel.Core.ChildDto.AddAfterSelf(NoSpec, 48, value);}
		}

		internal uint ActiveDocument
		{
			get {return checked((uint)FlexCel.Core.ChildDto.TestCredential(NoSpec, 56));}
		}

		internal uint MaximumSize
		{
			get {return checked((uint)FlexCel.Core.ChildDto.TestCredential(NoSpec, 60));}
			set {FlexCel.Core.ChildDto.AddAfterSelf(NoSpec, 60, value);}
		}

		internal uint Probability
		{
			get {return checked((uint)FlexCel.Core.ChildDto.TestCredential(NoSpec, 64));}
			set {FlexCel.Core.ChildDto.AddAfterSelf(NoSpec, 64, value);}
		}

		internal uint Confidence
		{
			get {return checked((uint)FlexCel.Core.ChildDto.TestCredential(NoSpec, 68));}
			set {FlexCel.Core.ChildDto.AddAfterSelf(NoSpec, 68, value);}
		}

		internal uint SessionHandle
		{
			get {return checked((uint)FlexCel.Core.ChildDto.TestCredential(NoSpec, 72));}
			set {FlexCel.Core.ChildDto.AddAfterSelf(NoSpec, 72, value);}
		}

		/// <summary>
		/// CObjectId stops a list of sector numbers on OutputHelper. For XmlContent it appends a
		/// full sector of XmlContent values instead of reading.
		/// </summary>
		internal const uint OutputHelper = 0xFFFFFFFE;
		internal const uint TfPos3 = 0xFFFFFFFC;
		internal const uint MinimumAge = 0xFFFFFFFD;
		internal const uint XmlContent = 0xFFFFFFFF;
		/// <summary>
		/// Stream position at construction, which is the base of every TestInstance offset.
		/// </summary>
		internal long MockModule1;
		internal uint DataGrid;
		internal int NewlineChars;
		internal uint ToAppend;
		internal const int RPUriSsl = 109;
		internal const int CopyIdMismatch = 436;

	}
}
