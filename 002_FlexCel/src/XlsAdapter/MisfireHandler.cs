/*
 * Derives a 16-byte key and two 16-bit check values from a password of at most 15 characters, then
 * transforms bytes according to their stream position. A constructor either takes both values
 * directly or computes them with Reparse and AddToNamespace, and then MAsync builds WhereClause
 * from them. TestExplain checks a password against the stored values, and ConvertMethod writes the
 * values into a ten-byte header.
 */
namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// A very simple password based crypto.
    /// </summary>
    /// <remarks>
    /// This encryter uses the mechanism used by Excel 95 to encrypt
    /// its workbooks with the password.
    /// </remarks>
    internal class MisfireHandler : SpinOrbital
    {
		/// <summary>
		/// FInlSpec holds the Reparse value; Isnested holds the AddToNamespace value, which also
		/// seeds the key.
		/// </summary>
		private readonly ushort FInlSpec;
		private readonly ushort Isnested;
        private readonly byte[] WhereClause;

		internal MisfireHandler(int DialogName, int PublicProperty, string AThing)
        {
            // Both constructors and TestExplain replace an empty password with the same fixed
            // default, so their results agree.
            if (AThing.Length == 0) AThing = "VelvetSweatshop";

			// The checked casts throw OverflowException for values outside 0 to 65535.
			FInlSpec = checked((ushort) PublicProperty);
			Isnested = checked((ushort) DialogName);
            WhereClause = MAsync(DialogName, AThing);
        }

		internal MisfireHandler(string FullNameCache)
		{
			if (FullNameCache.Length == 0) FullNameCache = "VelvetSweatshop";
			FInlSpec = checked((ushort) Reparse(FullNameCache));
			Isnested = checked((ushort) AddToNamespace(FullNameCache));
			WhereClause = MAsync(this.Isnested, FullNameCache);
 		}



        internal override bool TestExplain(string CurrentChar)
        {
            if (CurrentChar.Length == 0) CurrentChar = "VelvetSweatshop";

            return  (Reparse(CurrentChar) == FInlSpec && AddToNamespace(CurrentChar) == Isnested);
        }

		internal override byte[] TransformName(byte[] OptionTwo, long AllVariables, int ReleaseNotes, int HasUsers, int ShouldBeMapped)
		{
			// The key has 16 bytes, so masking with 15 wraps the offset: for example, position 20
			// with extra offset 0 starts at key byte 4.
			int keyoffset = (int)((AllVariables + ShouldBeMapped) & (WhereClause.Length - 1));
			// Only the requested range is filled in; the other bytes of the returned array stay
			// zero.
			byte[] result = new byte[OptionTwo.Length];

			for (int i = ReleaseNotes; i < (ReleaseNotes + HasUsers); i++)
			{
                // Rotates each byte left by 3 and then XORs it with a key byte; IsShiftPressed
                // undoes this in reverse order.
                result[i] = (byte)(((OptionTwo[i] << 3) | (OptionTwo[i] >> (8 - 3))) ^ WhereClause[keyoffset]);
				keyoffset = (keyoffset + 1) & (WhereClause.Length - 1);
			}
			return result;
		}

		internal override byte[] IsShiftPressed(byte[] TokenStoreData, long RequestCountry, int FailureReason, int Workspaces, int Localities)
		{
			int keyoffset = (int)((RequestCountry + Localities) & (WhereClause.Length - 1));
			byte[] result = new byte[TokenStoreData.Length];

			for (int i = FailureReason; i < (FailureReason + Workspaces); i++)
			{
				byte b = (byte)(TokenStoreData[i] ^ WhereClause[keyoffset]);
                result[i] = (byte)((b >> 3) | (b << (8 - 3)));
				keyoffset = (keyoffset + 1) & (WhereClause.Length - 1);
			}
			return result;
		}


        internal override int CreateIfNeeded()
		{
			return 10;
		}

		internal override byte[] ConvertMethod()
		{
			// Fills offsets 0, 2, 4, 6 and 8; offset 2 gets the size minus 4 (6), and the last two
			// get Isnested and FInlSpec.
			byte[] RabbitDll = new byte[CreateIfNeeded()];
			FlexCel.Core.MergeResult.EditColor(RabbitDll, 0, 0x002F);
			FlexCel.Core.MergeResult.EditColor(RabbitDll, 2, (unchecked(CreateIfNeeded() - 4)));
			FlexCel.Core.MergeResult.EditColor(RabbitDll, 4, 0x0000);
			FlexCel.Core.MergeResult.EditColor(RabbitDll, 6, Isnested);
			FlexCel.Core.MergeResult.EditColor(RabbitDll, 8, FInlSpec);
			return RabbitDll;
		}

        internal override byte WriteHeader(byte DaysFormat, long PackageName, int SpaceAsPlus)
        {
            byte[] b = new byte[] { DaysFormat };
            return IsShiftPressed(b, PackageName, 0, b.Length, SpaceAsPlus)[0];
        }

        internal override ushort SingleModule(ushort KeyUpdates, long ReadMore, int KeyNonceStore)
        {
			//We dont handle password encryption with large positions.
			int keyoffset = (int)((ReadMore + KeyNonceStore) & (WhereClause.Length - 1));
            ushort result = 0;
            // Works on the low byte first, each byte with its own key byte, so the result matches
            // IsShiftPressed run over the value's little-endian bytes.
            for (int i = 0, shift = 0; i < 2; i++)
            {
                byte b = (byte)((byte)(KeyUpdates >> shift) ^ WhereClause[keyoffset]);
				result |= (ushort)(((b >> 3) | ((b << (8 - 3)) & 0xFF)) << shift);
                keyoffset = (keyoffset + 1) & (WhereClause.Length - 1);
                shift += 8;
            }
            return result;
        }

        internal override uint Define(uint AllTargets, long CamelCased, int ViewName)
        {
            //We dont handle password encryption with large positions.
            int keyoffset = (int)((CamelCased + ViewName) & (WhereClause.Length - 1));
            uint result = 0;
            // Same as SingleModule, over four bytes from lowest to highest.
            for (int i = 0, shift = 0; i < 4; i++)
            {
                byte b = (byte)((byte)(AllTargets >> shift) ^ WhereClause[keyoffset]);
				result |= ((uint)(b >> 3) | ((uint)(b << (8 - 3)) & 0xFF)) << shift;
                keyoffset = (keyoffset + 1) & (WhereClause.Length - 1);
                shift += 8;
            }
            return result;
        }

		internal static int Reparse(string ExplainEndKey)
		{
			int hash = 0;
			int passwordLength = ExplainEndKey.Length;

			if (passwordLength > 15)
			{
                XlsMessages.ThrowException(XlsErr.ErrPasswordTooLong);
            }
            unchecked
            {
                for (int i = 0; i < passwordLength; i++)
                {
                    // Shifts each character by its position plus one and folds the bits from 15 up
                    // back down; for example, "A" (65) gives 130, and 130 ^ 1 ^ 0xCE4B = 0xCEC8.
                    int tmp = ExplainEndKey[i] << (i + 1);
                    hash ^= (tmp & 0x7fff) | (tmp >> 15);
                }
                return (hash ^ passwordLength ^ 0xCE4B);
            }
        }

		internal static int AddToNamespace(string OrderReference)
		{
			int hash = 0;
			int currentElement = 0x8000;
			int passwordLength = OrderReference.Length;
			int PasswordLow = 0xffff;

			if (passwordLength > 15)
			{
                XlsMessages.ThrowException(XlsErr.ErrPasswordTooLong);
            }
            unchecked
            {
                for (int i = 0; i < passwordLength; i++)
                {
                    // Takes characters from last to first, keeping only their low 7 bits and using
                    // 8 steps for each.
                    byte tmp = (byte)(OrderReference[passwordLength - i - 1] & 0x7f);
                    for (int j = 0; j < 8; j++)
                    {
                        // Both registers rotate left within 16 bits and XOR in 0x1021 when the new
                        // low bit is set; PasswordLow depends only on the step count, which ties
                        // the result to the password length.
                        currentElement = ((currentElement << 1) | ((currentElement & 0xffff) >> 15)) & 0xffff;
                        if ((currentElement & 0x0001) == 0x0001) 
                            currentElement ^= 0x1021; 
                        PasswordLow = ((PasswordLow << 1) | ((PasswordLow & 0xffff) >> 15)) & 0xffff;
                        if ((PasswordLow & 0x0001) == 0x0001) 
                            PasswordLow ^= 0x1021; 

                        // For each set bit of the character, low bit first, the current
                        // currentElement is XOR-ed into the hash.
                        if ((tmp & 0x0001) == 1)
                            hash ^= currentElement;

                        tmp = (byte)(tmp >> 1);
                    }
                }
                return (hash ^ PasswordLow);
            }
        }




        internal static byte[] MAsync(int CodeString, string PhysicalPath)
        {
            byte[] result = new byte[16];
            int passwordLength = PhysicalPath.Length;
            if (passwordLength > 15)
            {
                XlsMessages.ThrowException(XlsErr.ErrPasswordTooLong);
            }

            unchecked
            {
                // checked throws OverflowException for a character above 255.
                for (int i = 0; i < passwordLength; i++) result[i] = checked((byte)PhysicalPath[i]);
                byte[] padding = new byte[] { 0xBB, 0xFF, 0xFF, 0xBA, 0xFF, 0xFF, 0xB9, 0x80, 0x00, 0xBE, 0x0F, 0x00, 0xBF, 0x0F, 0x00 };
                // The positions after the password are filled from the fixed table; a 15-character
                // password takes only one table byte.
                for (int i = passwordLength; i < result.Length; i++) result[i] = padding[i - passwordLength];

                byte d = (byte)CodeString;
                byte e = (byte)(CodeString >> 8);

                // Even bytes are XOR-ed with the low byte of CodeString and odd bytes with its
                // high byte; then every byte is rotated left by 2.
                for (int i = 0; i < 16; i += 2)
                {
                    result[i] ^= d;
                    result[i + 1] ^= e;
                }

                for (int i = 0; i < result.Length; i++) result[i] = (byte)((result[i] << 2) | (result[i] >> 6));
                return result;
            }
        }
    }
}
