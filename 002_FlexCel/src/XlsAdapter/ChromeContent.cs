/*
 * Sets up and keys a hash-based derivation object. NoRulesTest makes a fresh instance with fixed
 * sizes, the given Conflict value and a 16-byte AttributeRole from MemoryResponse.GetScanner. When
 * a text is given, it also stores the text as UTF-16 bytes and calls AddSameSign. FromNow and
 * GetNamedColor then turn a number into a new ReconnInfo by hashing it together with AttributeRole
 * through MarkLabel.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ChromeContent:AdoOptions
	{
		#region Constants

		public static readonly byte[] Prepare1 = 
		{ 
			0xFE, 0xA7, 0xD2, 0x76, 0x3B, 0x4B, 0x9E, 0x79
		};
		public static readonly byte[] OVERRIDE = 
		{ 
			0xD7, 0xAA, 0x0F, 0x6D, 0x30, 0x61, 0x34, 0x4E
		};

		public static readonly byte[] CommandRemove = 
		{ 
			0x14, 0x6E, 0x0B, 0xE7, 0xAB, 0xAC, 0xD0, 0xD6
		};

		#endregion

		public ChromeContent()
			: base(true)
		{
		}

		#region NoRulesTest Methods

		public static ChromeContent NoRulesTest(string IsLinkMetaData, int IsStaticCall)
		{
			ChromeContent ms = new ChromeContent();
			ms.NoBody = 100000;
			ms.ScriptContent = 16;
			ms.Conflict = IsStaticCall;
			ms.AttributeRole = MemoryResponse.GetScanner(16);
			// With a null text, TestSender is never set and AddSameSign never runs; the instance
			// is returned with only the numeric settings.
			if (IsLinkMetaData != null)
			{
				ms.TestSender = System.Text.Encoding.Unicode.GetBytes(IsLinkMetaData);
				ms.AddSameSign();
			}
			return ms;
		}
		#endregion

		public override void FromNow(long WMajority)
		{
			byte[] X = new byte[4];
			FlexCel.Core.HexFixture.SetLifetime(X, 0, WMajority);
			GetNamedColor(X);
		}

		public void GetNamedColor(byte[] FirstItem)
		{
			// The hash algorithm instance lives for this single computation and is disposed as
			// soon as MarkLabel returns.
			using (System.Security.Cryptography.HashAlgorithm Md5 = NotSupported())
                ReconnInfo = MarkLabel(Md5, FirstItem);
		}

		#region Private Methods
		protected override byte[] ParseCondition(System.Security.Cryptography.HashAlgorithm IsModifiable, byte[] AddinManager)
		{
		    return MemoryResponse.HistCount(AddinManager, Conflict, 0x36);
		}

		protected override byte[] MarkLabel(System.Security.Cryptography.HashAlgorithm LocalInstance, byte[] CancelAdjust)
		{
			byte[] first = AttributeRole;
			// A null input skips hashing, so AttributeRole itself is passed to HistCount.
			if (CancelAdjust != null)
			{
			    first = LocalInstance.ComputeHash(GetIdMember(AttributeRole, CancelAdjust));
			}

			return MemoryResponse.HistCount(first, ScriptContent, 0x36);
		}
		#endregion
	}
}
