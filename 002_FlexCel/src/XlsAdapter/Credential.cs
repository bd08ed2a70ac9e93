/*
 * Models a password-encryption header whose key size, salt and verifier are either read from a
 * file or generated from a password, and checks or serializes that header. The four-argument
 * constructor rebuilds `Engine` and `Verifier` from stored values, and the password constructor
 * derives them from a 16-byte salt. `CommitSingle` tests a password against `Verifier` using
 * `Engine`, and `UpdateClient` rekeys `Engine` for each block number. `TestPoint2D` writes the
 * header as a fixed 204-byte record.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class Credential: OutRec
	{
		private readonly NewLineFinder Verifier;
		private readonly BusyManager Engine;
		/// <summary>
		/// Stored in the header as-is; its length plus the verifier's `SELECT` length must total
		/// 110 bytes, or the size check in `TestPoint2D` throws.
		/// </summary>
		private  static readonly byte[] ProviderName = new byte[]{77, 0, 105, 0, 99, 0, 114, 0, 111, 0, 115, 0, 111, 0, 102, 0, 116, 0, 32, 0, 69, 0, 110, 0, 104, 0, 97, 0, 110, 0, 99, 0, 101, 0, 100, 0, 32, 0, 67, 0, 114, 0, 121, 0, 112, 0, 116, 0, 111, 0, 103, 0, 114, 0, 97, 0, 112, 0, 104, 0, 105, 0, 99, 0, 32, 0, 80, 0, 114, 0, 111, 0, 118, 0, 105, 0, 100, 0, 101, 0, 114, 0, 32, 0, 118, 0, 49, 0, 46, 0, 48, 0, 0, 0};
		private const int SaltLength = 16;
		/// <summary>
		/// Reused scratch buffer for the little-endian block number passed to `Engine` in
		/// `UpdateClient`.
		/// </summary>
		private readonly byte[] BlockBytes = new byte[4];

		private Credential(): base()
		{
		}

		/// <summary>
		/// `DoubleProperty` is a key length in bits; any value outside 40..128 falls back to 40.
		/// `Engine` gets the key length in bytes, so 128 gives 16 and 0 gives 5.
		/// </summary>
		internal Credential(int DoubleProperty, byte[] ErrorImagePath, byte[] DeletedCount, byte[] ExceptionCode):this()
		{
			int keyLength;
			if (DoubleProperty < 40 || DoubleProperty > 128)
				keyLength = 40;
			else
				keyLength = DoubleProperty;

			Engine = new ZoomBlurEffect(ErrorImagePath, keyLength / 8);
			Verifier = new NewLineFinder(DeletedCount, ExceptionCode);
		}

		internal override bool CommitSingle(string Jobgroup)
		{
			// An empty password is replaced by this fixed default, matching `ToUnixTime`.
			if (Jobgroup.Length == 0)
				Jobgroup = "VelvetSweatshop";

			return VerifyPassword(Jobgroup);
		}

		internal Credential(string XrdsUrl, bool IDoWork)
			: this()
		{
			// The salt comes from `MvxRequestedBy.ShiftLeftTest` and must exist before
			// `MongoMinKey.OnClear` sets up `Engine` from the password. `Verifier` is built last
			// because it is computed from the prepared `Engine`.
			Engine = new ZoomBlurEffect(MvxRequestedBy.ShiftLeftTest(SaltLength), SaltLength);
			MongoMinKey.OnClear(XrdsUrl, Engine);
			Verifier = new NewLineFinder(Engine);
		}

		internal override int WakeupAsync()
		{
			return 204;
		}

		internal override byte[] TestPoint2D()
		{
			// Layout after the 4-byte header (id 47, length 200): fixed words, the 0x6801 and
			// 0x8004 ids at 26 and 30, then 0x80, provider name at 50, salt size, salt, verifier,
			// hash size 0x14 and a 20-byte hash.
			byte[] result = new byte[WakeupAsync()];
			FlexCel.Core.LittleEndian.SetUInt16(result, 0, 47);
			FlexCel.Core.LittleEndian.SetUInt16(result, 2, (WakeupAsync() - 4));
			FlexCel.Core.LittleEndian.SetUInt16(result, 4, 1);
			FlexCel.Core.LittleEndian.SetUInt16(result, 6, 4);
			FlexCel.Core.LittleEndian.SetUInt16(result, 8, 2);

			int wordSize = 4;
			FlexCel.Core.LittleEndian.SetUInt32(result, 10, wordSize);
			FlexCel.Core.LittleEndian.SetUInt32(result, 14, 0x7e);
			int pos = 14 + wordSize;
			FlexCel.Core.LittleEndian.SetUInt32(result, pos, wordSize);
			pos += wordSize;
			// Leaves a 4-byte zero field between the two length words.
			pos += wordSize;
			FlexCel.Core.LittleEndian.SetUInt32(result, pos, 0x6801);
			pos += wordSize;
			FlexCel.Core.LittleEndian.SetUInt32(result, pos, 0x8004);
			pos += wordSize;
			FlexCel.Core.LittleEndian.SetUInt32(result, pos, 0x80);
			pos += wordSize;
			FlexCel.Core.LittleEndian.SetUInt32(result, pos, 0x1);
			pos += wordSize;

			// Two more zero words precede the provider name.
			pos += wordSize * 2;
			Array.Copy(ProviderName, 0, result, pos, ProviderName.Length);

			pos += ProviderName.Length;
			FlexCel.Core.LittleEndian.SetUInt32(result, pos, 0x10);
			pos += wordSize;
			Array.Copy(Engine.Synchronizer, 0, result, pos, SaltLength);

			pos += SaltLength;
			Array.Copy(Verifier.SELECT, 0, result, pos, Verifier.SELECT.Length);

			pos += Verifier.SELECT.Length;
			FlexCel.Core.LittleEndian.SetUInt32(result, pos, 0x14);
			pos += wordSize;
			Array.Copy(Verifier.Slice, 0, result, pos, 20);
			pos += 20;

			// Guards the layout: any change to a field size must keep the total at
			// `WakeupAsync()`.
			if (pos != WakeupAsync())
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			return result;
		}

		private bool VerifyPassword(string IsAttribute)
		{
			return Verifier.OnTimerTick(IsAttribute, null, Engine, 0);
		}

		protected override void UpdateClient(uint SpaPackage2, byte[] WhitelistHosts)
		{
			// Engine is rekeyed from the 4-byte little-endian block number, so a given block
			// always yields the same key.
			FlexCel.Core.LittleEndian.SetUInt32(BlockBytes, 0, SpaPackage2);
			Engine.MakeJsonPost(BlockBytes, null);

			MyImmortal.ConvertIndexer(Engine.WholeLine, Engine.Tparams);
		}

		/// <summary>
		/// Rejects headers whose flags at 0x0e, masked with 0x34, are not exactly 4, or whose ids
		/// at 0x16 and 0x1a differ from the ones `TestPoint2D` writes.
		/// </summary>
		internal static void NoEvents1(byte[] TheString1)
		{
			if ((FlexCel.Core.LittleEndian.GetUInt16(TheString1, 0x0e) & 0x34) != 4)
				XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);

			if (FlexCel.Core.LittleEndian.GetInt32(TheString1, 0x16) != 0x6801)
				XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);

			if (FlexCel.Core.LittleEndian.GetInt32(TheString1, 0x1a) != 0x8004)
				XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
			//Not checking hash...let's hope we really know the user password.
			FlexCel.Core.LittleEndian.GetInt32(TheString1, 0x22);
		}

	}
}
