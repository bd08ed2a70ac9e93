/*
 * Holds four 64-bit values for a drawing record. The point-and-size constructor derives the last
 * two by adding the sizes to the point. The values are read from a byte buffer at offsets 0, 4, 8
 * and 12. They are written back as four clamped 32-bit integers after the base data and counted as
 * 16 extra bytes in the record size. Cloning copies them, and ordering compares them after the
 * base comparison.
 */
using System.CodeDom.Compiler;
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// An anchor for an Excel drawing, based on distances.
    /// </summary>
	internal abstract class CallEmitter : FloorFixture
	{
		internal long CloseText;
		internal long NonPublic;
		internal long TypeIconCache;
        internal long OffColumnStart;

		internal CallEmitter(DotClass DotClass, ModelDto3 ModelDto3, RestfulService RestfulService, AlwaysTrue AlwaysTrue):base(DotClass, ModelDto3, RestfulService, AlwaysTrue)
		{
		}

        /// <summary>
        /// Point coordinates are taken in EMU. ClassMir is added to X and TermsType to Y, so a
        /// point at (100, 200) with ClassMir 50 and TermsType 30 stores 100, 200, 150, 230.
        /// </summary>
        internal CallEmitter(ModelDto3 RegexItem, RestfulService SimilarEntry, AlwaysTrue body, TDrawingPoint Point, long TermsType, long ClassMir
        ) : base(new DotClass(1, 0xF009, 0x10), RegexItem, SimilarEntry, body)
        {
            CloseText = Point.X.Emu;
            NonPublic = Point.Y.Emu;
            TypeIconCache = Point.X.Emu + ClassMir;
            OffColumnStart = Point.Y.Emu + TermsType;

            UrlOverride = LatestTask;
        }

		/// <summary>
		/// Saturates a long into int range instead of letting the cast wrap: 3,000,000,000 becomes
		/// 2,147,483,647 and -3,000,000,000 becomes int.MinValue.
		/// </summary>
		private static int AddJoin(long LocalIndex)
		{
			if(LocalIndex < int.MinValue) return int.MinValue;
			if(LocalIndex > int.MaxValue) return int.MaxValue;
			return (int)LocalIndex;
		}

		/// <summary>
		/// Builds a new array on each call, in the order CloseText, NonPublic, TypeIconCache,
		/// OffColumnStart, so changing the array leaves the fields unchanged.
		/// </summary>
		internal long[] AllDayLower
		{
			get
			{
				return new long[]{CloseText, NonPublic, TypeIconCache, OffColumnStart};
			}
		}

        /// <summary>
        /// Reads the four values at 4-byte steps, the same order and spacing in which FreeLibrary
        /// writes them.
        /// </summary>
        internal override void PublishToAll(byte[] Division)
        {
                CloseText = KeyProcessor.OnInlineField(Division, 0);
                NonPublic = KeyProcessor.OnInlineField(Division, 4);
                TypeIconCache = KeyProcessor.OnInlineField(Division, 8);
                OffColumnStart = KeyProcessor.OnInlineField(Division, 12);
            
        }

		internal override void FreeLibrary(ProductsModule ModuleHOk, DockToolButton ModuleHD_, PROCESSENTRY32 AsmInfo)
		{
			base.FreeLibrary(ModuleHOk, ModuleHD_, AsmInfo);
			// Each value is clamped, so a value beyond int range is stored as the nearest int
			// limit rather than a wrapped number.
			ModuleHOk.ShowInternal(AddJoin(CloseText));
			ModuleHOk.ShowInternal(AddJoin(NonPublic));
			ModuleHOk.ShowInternal(AddJoin(TypeIconCache));
			ModuleHOk.ShowInternal(AddJoin(OffColumnStart));
        }

		/// <summary>
		/// The extra 16 bytes cover the four 4-byte values written by FreeLibrary.
		/// </summary>
		internal override long TemplateId()
		{
			return base.TemplateId() + 16;
		}

		protected override FloorFixture SendIntroCard(int TestContainer, int TopicName, RestfulService RestfulService, ModelDto3 ModelDto3, MessageSender MessageSender)
		{
			// The base clone is cast back to CallEmitter, so this relies on the base creating an
			// object of the same runtime type.
			CallEmitter Result = (CallEmitter)base.SendIntroCard(TestContainer, TopicName, RestfulService,  ModelDto3, MessageSender);
			Result.CloseText = CloseText;
			Result.NonPublic = NonPublic;
			Result.TypeIconCache = TypeIconCache;
			Result.OffColumnStart = OffColumnStart;

			return Result;
		}

		internal override int SetEntryPoint(FloorFixture ObtIPoint)
		{
			// Returns -1 when the other object is not a CallEmitter. Otherwise it compares the
			// base data first, then the four values in field order, and returns the first nonzero
			// result.
			CallEmitter TE = ObtIPoint as CallEmitter;
			if (TE == null) return -1;

			int Result = base.SetEntryPoint(ObtIPoint);
			if (Result != 0) return Result;

			Result = CloseText.CompareTo(TE.CloseText);
            if (Result != 0) return Result;

			Result = NonPublic.CompareTo(TE.NonPublic);
            if (Result != 0) return Result;

			Result = TypeIconCache.CompareTo(TE.TypeIconCache);
            if (Result != 0) return Result;

			Result = OffColumnStart.CompareTo(TE.OffColumnStart);
            if (Result != 0) return Result;

			return 0;
		}

#region Completeat
		internal override void SetPermissions(ExcelFile ExcelFile, ref int TDateVariant, ref int NString, ref int OPudObject, PROCESSENTRY32 PROCESSENTRY32, int ODataTime, int XDateResult)
		{
			// The base call runs before BindToObject and both receive the same ref counters, so
			// any change the base makes to them is seen by BindToObject.
			base.SetPermissions(ExcelFile, ref TDateVariant, ref NString, ref OPudObject, PROCESSENTRY32, ODataTime, XDateResult);

			BindToObject(ref TDateVariant,         LatestTask, ref NString, PROCESSENTRY32, ODataTime,  XDateResult);
		}

#endregion
    }
}
