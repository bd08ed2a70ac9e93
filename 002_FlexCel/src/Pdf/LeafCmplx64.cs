/*
 * Builds a PDF object stream that packs several objects into one stream object. Callers mark each
 * object with TestJoinConfig before writing its bytes through TestAscending1, which appends them
 * to Fat and advances Cur. AddChildUnsafe then writes the stream object: a header of number/offset
 * pairs, the N and First entries, and the data. The header and data are compressed through
 * UrlFixture when the constructor flag is true. RequestTimeout starts at -1 and is passed to
 * StoreKey when the stream object is written.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;
using System.Linq;
using System.Text;
namespace FlexCel.Pdf
{
	#region Blocks

	internal class LeafCmplx64: IDisposable
	{
    private List<MapReduceCount> FBlock = new List<MapReduceCount>();
    private System.IO.MemoryStream Fat = new System.IO.MemoryStream();
    private readonly bool CloneForAsync;
    public int RequestTimeout;
    private long Cur;

		public LeafCmplx64(bool LoadImmediately)
		{
      RequestTimeout = -1;
      CloneForAsync = LoadImmediately;
		}


		public void TestJoinConfig(int i)
		{
      // Records object number i at the current data offset, so it must be called before that
      // object's bytes are added.
      FBlock.Add(new MapReduceCount(i, Cur));
		}

		public void TestAscending1(byte[] bytes, int pos, int count)
		{
      Fat.Write(bytes, pos, count);
      Cur += count;
		}

		public void AddChildUnsafe(JsonArray Dict, MetaDataImport TimeoutDefault)
		{
      // With no objects registered, nothing is written at all.
      if (FBlock.Count == 0) return;
      int f_last;
      byte[] block = CreateblockTable(out f_last);
      byte[] bt1;
      byte[] bt2;

      ProcessDataBlock(block, out bt1, out bt2);

      MySpecificDto.StoreKey(TimeoutDefault, Dict, RequestTimeout);
      RegexReader.FindType(Dict);
      RegexReader.TestMapIdField(Dict, TPdfToken.TypeName, TPdfToken.ObjStmName);

      RegexReader.IsTimeIncluded(Dict, TPdfToken.LengthName, bt1.Length + bt2.Length);
      RegexReader.IsTimeIncluded(Dict, TPdfToken.NName, FBlock.Count);
      // First is the byte length of the header, which is where the first object's data begins in
      // the decoded stream.
      RegexReader.IsTimeIncluded(Dict, TPdfToken.FirstName, f_last);

      if (CloneForAsync) PlaceGeoJson.CallInGuard(Dict);
      RegexReader.DefineConstant(Dict);

      PlaceGeoJson.InputWithGuid(Dict);
      Dict.GetToken(bt1);
      if (bt2.Length > 0) Dict.GetToken(bt2);
      
      PlaceGeoJson.OpenMethod(Dict);
      MySpecificDto.NeedsDummy(Dict);
		}

		private byte[] CreateblockTable(out int f_last)
		{
      f_last = 0;
      byte[] first;
      using (System.IO.MemoryStream m1 = new System.IO.MemoryStream())
			{
        for (int i = 0; i < FBlock.Count; i++)
				{
          // Offsets are relative to the first object. Example: object 5 at Cur 0 and object 7 at
          // Cur 12 give "5 0 7 12 ", which is 9 bytes, so f_last is 9.
          byte[] bt = CaptureNode.Operator.GetBytes(FBlock[i].TextWithId.ToString(CultureInfo.InvariantCulture) + " " + (FBlock[i].ResizeCursorH - FBlock[0].ResizeCursorH).ToString(CultureInfo.InvariantCulture) + " ");
          f_last += bt.Length;

					m1.Write(bt, 0, bt.Length);
				}
        first = m1.ToArray();
        
			}
		  return first;
		}

		private void ProcessDataBlock(byte[] p_dict, out byte[] bt1, out byte[] bt2)
		{
      // When compressing, header and data go into one compressed bt1 and bt2 is empty. Otherwise
      // they stay separate, the caller writes both, and Length is their sum.
      if (CloneForAsync)
			{
        using (FlexCel.Core.UrlFixture myZlib = new FlexCel.Core.UrlFixture())
				{
          using (System.IO.MemoryStream outStream = new System.IO.MemoryStream())
					{
            myZlib.EndComment();
            myZlib.EatException(p_dict, 0, outStream);
            myZlib.EatException(Fat.ToArray(), 0, outStream);
            myZlib.TestJSMode(outStream);

            bt1 = outStream.ToArray();
            bt2 = new byte[0];
					}
				}
			}
			else
			{
        bt1 = p_dict;
        bt2 = Fat.ToArray();
			}
		}


		#region IDisposable Members

		public void Dispose()
		{
      if (Fat != null) Fat.Dispose();
      GC.SuppressFinalize(this);
		}

		#endregion

    public int Favicon
			{
			get {return FBlock.Count;}
			}
		}

	#endregion
}
