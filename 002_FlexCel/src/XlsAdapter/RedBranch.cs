/*
 * Configures a StringCAPS object for SHA512 from an optional password and a salt size, then turns
 * block keys into AuthReq values. AsDeleteRight packs a number into four bytes for HandleKeyPress,
 * which hashes DEFAULT combined with that key and sizes the result to JtMiter.
 */
using System.Security.Cryptography;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class RedBranch: StringCAPS
	{
		private const string Xor = "SHA512";

		public RedBranch()
			: base(true)
		{
		}

		/// <summary>
		/// Fixed settings are applied first; the password is encoded as UTF-16 and WithState runs
		/// only when one is given, so a null password still returns a configured object.
		/// </summary>
		public static RedBranch DeleteToken(string password, int saltSize)
		{
			RedBranch candidate = new RedBranch();
			candidate.AccessTokens = 100000;
			candidate.JtMiter = 16;
			candidate.Scheduled = saltSize;
			candidate.DEFAULT = OrderByClause.GetModifiers(16);
			candidate.TYPEOF = Xor;

			if (password != null)
			{
				candidate.RealNameOffset = System.Text.Encoding.Unicode.GetBytes(password);
				candidate.WithState();
			}

			return candidate;
		}

		public static readonly byte[] Junk = new byte[] { 254, 167, 210, 118, 59, 75, 158, 121 };
		public static readonly byte[] SaveString = new byte[] { 215, 170, 15, 109, 48, 97, 52, 78 };
		public static readonly byte[] MaxRows = new byte[] { 20, 110, 11, 231, 171, 172, 208, 214 };

		public override void AsDeleteRight(long sheetSaved)
		{
			byte[] bValue = new byte[4];
			// bValue is exactly four bytes, the width SetUInt32 writes at offset 0.
			FlexCel.Core.ByteArrayConverter.SetUInt32(bValue, 0, sheetSaved);

			HandleKeyPress(bValue);
		}

		public void HandleKeyPress(byte[] repOut)
		{
			// A fresh hash object is created for each call and disposed once AuthReq is set.
			using (HashAlgorithm locationYear = WithAttribute())
			{
				AuthReq = GetXmlWrite(locationYear, repOut);
			}
		}

		protected override byte[] LogInfo(HashAlgorithm hashCrypty, byte[] inputBytes)
		{
			// Unlike GetXmlWrite, the target length here is Scheduled, the salt size passed to
			// DeleteToken.
			return OrderByClause.AllowedRoles(inputBytes, Scheduled, 54);
		}

		protected override byte[] GetXmlWrite(HashAlgorithm hashCrypty, byte[] key)
		{
			byte[] trylits = DEFAULT;
			// Without a block key the stored value is used directly; either way the result is
			// sized to JtMiter with 54 padding.
			if (key != null) trylits = hashCrypty.ComputeHash(CreateTestData(DEFAULT, key));

			return OrderByClause.AllowedRoles(trylits, JtMiter, 54);
		}
	}
}
