/*
 * Emits the header of a PDF stream object: a Length entry, optional key/value entries, an optional
 * FlateDecode filter, and then the stream keyword through PopAllColors. After the caller writes
 * the stream bytes, Orders ends the stream; FlowBranching.WriteImageObject follows the same order.
 */
namespace FlexCel.Pdf
{
    internal static class ArraySeq_int
	{
    
		public static void ScheduleTimer(Scanline DataStream, int Length, bool Compress)
		{
            ReadBlob(DataStream, Length, Compress, null, null);
        }

        public static void ReadBlob(Scanline DataStream, int Length, bool Compress, TPdfToken[] Keys, string[] Values)
        {
            GetResultsAs(DataStream, Length, Compress, Keys, Values, null);
		}

        public static void GetResultsAs(Scanline DataStream, int Length, bool Compress, TPdfToken[] Keys, string[] Values, bool[] AlternateForm)
		{
			LeafEndPreComp.DoDeactivated(DataStream);

			GuidList.Custom(DataStream, SepCodSym.AssignSetting(TPdfToken.LengthName) + " ");
			// Length is an object number, not a byte count. TestValue formats it with the CallObj
			// token, so this entry refers to another object that holds the size.
			DeniedToHandle.TestValue(DataStream, Length);


			if (Keys != null)
			{
				for (int i = 0; i < Keys.Length; i++)
				{
					// Keys and Values are read at the same index, so Values must be at least as
					// long as Keys. A null AlternateForm sends every pair through RemoveAllLinks.
					if (AlternateForm == null || !AlternateForm[i])
					{
						LeafEndPreComp.RemoveAllLinks(DataStream, Keys[i], Values[i]);
					}
					else
					{
						LeafEndPreComp.GetMapping(DataStream, Keys[i], Values[i]);
					}
				}
			}


			if (Compress) ReadArray(DataStream);

			LeafEndPreComp.DoResolveName(DataStream);					
			
			PopAllColors(DataStream);

		}

		public static void ReadArray(Scanline DataStream)
		{					
			LeafEndPreComp.GetSpan(DataStream, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
		}

		public static void PopAllColors(Scanline DataStream)
		{
			GuidList.RShiftSByte(DataStream, SepCodSym.AssignSetting(TPdfToken.Stream));
			
		}

		public static void Orders(Scanline DataStream)
		{
			GuidList.Custom(DataStream, SepCodSym.SignedKey);
			GuidList.RShiftSByte(DataStream, SepCodSym.AssignSetting(TPdfToken.EndStream));
		}
	}
}
