/*
 * Represents a record whose buffer stores a long id at offset 0 and a flag word at offset 4, with
 * a shape type packed above the low four bits of Wrapper. Construction and remapping hook the
 * record into Unaligned.DefaultEnv and set it as its Aggregate's RedChannel. CtorCountZero removes
 * the RedChannel link and passes the id to the other Unaligned helpers. While writing, GetUnixTime
 * swaps in a substitute shape type for types 1000 and up, and restores the original values
 * afterwards.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	internal class SparkleDelay : CultureChange
	{
		#region ForwardRef constructors

		internal SparkleDelay(ClassWithGuid Layers, KayakRegistry TextConvert, DatabaseSchema PingWindow, OpenImagesPad ProgressDialog)
			: base(Layers, TextConvert, PingWindow, ProgressDialog)
		{
			TestNotRegex();
		}

		private void TestNotRegex()
		{
			if (Unaligned.DefaultEnv != null)
				Unaligned.DefaultEnv.TestMapIdField(this);
			if (Aggregate != null)
				((SqlObservable)Aggregate).RedChannel = this;
		}

		#endregion
		/// <summary>
		/// Creates a bare record with a 4-byte buffer holding only the id; no registration links
		/// are set up.
		/// </summary>
		internal SparkleDelay(long Member1)
			: base(null, null, null, null)
		{
			ThrowOnStop = new byte[4];
			TargetProperty = Member1;
		}

		internal SparkleDelay(int DocComment, long IsLarge, KayakRegistry InputCount, DatabaseSchema KeyMaker, OpenImagesPad IsUnicodeClass, bool RuntimeValue, bool MyName, bool TypeHandle, bool UsingStatement, bool Virtual, bool ScfEnergy)
			: base(new ClassWithGuid(DocComment, 0xF00A, 8), InputCount, KeyMaker, IsUnicodeClass)
		{
			TestNotRegex();
			TargetProperty = IsLarge;
			int gsup = 0;
			// The bits do not follow the parameter order: ScfEnergy is 0x100, Virtual is 0x200 and
			// UsingStatement is 0x800.
			if (RuntimeValue) gsup |= 0x1;
			if (MyName) gsup |= 0x2;
			if (TypeHandle) gsup |= 0x4;
			if (ScfEnergy) gsup |= 0x100;
			if (Virtual) gsup |= 0x200;
			if (UsingStatement) gsup |= 0x800;

			FlexCel.Core.Preferences.EnforceMerge(ThrowOnStop, 4, gsup);
			AccessResult = 8;
		}

		internal override void CtorCountZero()
		{
			base.CtorCountZero();
			if (Unaligned.ReturnVariable != null)
				Unaligned.ReturnVariable.TestAsInt32();
			if (Unaligned.CallConvMask != null)
				Unaligned.CallConvMask.GetMachine(this);
			if (Unaligned.DefaultEnv != null && Unaligned.DefaultEnv.BuildPath(TargetProperty, out int fileToReplace))
				Unaligned.DefaultEnv.CompareBinary(fileToReplace);
			if (Aggregate != null)
				((SqlObservable)Aggregate).RedChannel = null;
			if (Unaligned.AsyncMoveNext != null)
				Unaligned.AsyncMoveNext.Concat(TargetProperty);
		}

		protected override MvxSourceStep RemapNormal(int NamingStyle, int Permissions, DatabaseSchema AutoScroll, KayakRegistry FullNameCache, CoreTick LuisAction)
		{
			SparkleDelay result = (SparkleDelay)base.RemapNormal(NamingStyle, Permissions, AutoScroll, FullNameCache, LuisAction);
			result.TestNotRegex();
			// The copy takes a fresh id from ReturnVariable rather than keeping the source's id.
			result.TargetProperty = result.Unaligned.ReturnVariable.CreateEngine();
			return result;
		}

		internal long TargetProperty
		{
			get => FlexCel.Core.Preferences.GetUsingList(ThrowOnStop, 0);
			set => FlexCel.Core.Preferences.EnforceMerge(ThrowOnStop, 0, value);
		}
		internal long KbQuestion
		{
			get => FlexCel.Core.Preferences.GetUsingList(ThrowOnStop, 4);
			set => FlexCel.Core.Preferences.EnforceMerge(ThrowOnStop, 4, value);
		}

		internal TShapeType BodyExpression
		{
			get => (TShapeType)(Wrapper >> 4);
			// Only bits 4 and up are replaced; for example, type 5 over a Wrapper of 0x32 gives
			// 0x52.
			set => Wrapper = ((int)value << 4) | (Wrapper & 0xF);
		}

		internal override void GetUnixTime(FlexCel.Core.MongoUtils NonceContext, CV_PMFR32_NVMA DateOfBirth, UpdateReason TraceLog)
		{
			int savedWrapper = Wrapper;
			long savedKbQuestion = KbQuestion;
			try
			{
				if ((int)BodyExpression >= 1000)
				{
					switch (BodyExpression)
					{
						case TShapeType.RightArrow:
							// Writes type 13 with the low four bits kept, since 3<<6 | 1<<4 is 208
							// and 208>>4 is 13.
							Wrapper = (Wrapper & 0xF) | (3 << 6) | (1 << 4);
							break;
						case TShapeType.Trapezoid2007:
							// Writes type 8 and flips bit 128 of the flag word.
							Wrapper = (Wrapper & 0xF) | 128;
							if ((KbQuestion & 128) == 0)
								KbQuestion |= 128;
							else
								KbQuestion &= ~128L;
							break;
						default:
							Wrapper &= 0xF;
							break;
					}
				}
				base.GetUnixTime(NonceContext, DateOfBirth, TraceLog);
			}
			finally
			{
				// Restored in finally, so the in-memory Wrapper and flags come back even when the
				// base write throws.
				Wrapper = savedWrapper;
				KbQuestion = savedKbQuestion;
			}
		}
	}
}
