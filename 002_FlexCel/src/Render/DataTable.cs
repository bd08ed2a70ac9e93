using System.Collections.Generic;

#if (WPF)
using FlexCel.Render;
namespace FlexCel.Render
#elif (COMPACT_FRAMEWORK)
using FlexCel.Report; 
namespace FlexCel.Report
#elif (FlxSilverlight)
namespace FlexCelSilverlight  
#else
namespace FlexCel.Core
#endif
{
	internal struct Transaction
	{
		public TCellRef[] IMPLICIT;
		public TFlxFormulaErrorValue UserInitiated;

		public Transaction(TCellRef[] args)
		{
			this.IMPLICIT = args;
			this.UserInitiated = (TFlxFormulaErrorValue)255;
		}
		
		public Transaction(TFlxFormulaErrorValue error)
		{
			IMPLICIT = null;
			UserInitiated = error;
		}

		public bool EscChar
		{
			get
			{
				const byte NO_ERROR = 255;
				return UserInitiated != (TFlxFormulaErrorValue)NO_ERROR;
			}
		}
	}
	
	#region Functions List

	#region Aggregate Functions
	internal class BindingType : BarResolver
	{
		internal BindingType(int numargs, MouseLLHook ss, ThreadScope scope)
			: base(numargs, ss, scope)
		{
		}

		protected override void Test3655Case2(double thisNl, bool aggregate, ref CodedIndex aggr)
		{
			if (aggregate) aggr.STRINGTABLE += thisNl;
		}

		protected override void TomorrowAt(long eCount, long cellCount, ref CodedIndex aggr, QueueRequest FindBy)
		{
		}

		protected override object GetHosting(CodedIndex aggr)
		{
			return aggr.STRINGTABLE;
		}
	}

	internal class SimpleLayout : BarResolver //count
	{
		#region Private Methods
		internal SimpleLayout(MouseLLHook ss, ThreadScope scope)
			: base(2, ss, scope)
		{
		}

		protected override void Test3655Case2(double ignored, bool aggregated, ref CodedIndex aggr)
		{
			aggr.ValidTypes++;
		}

		protected override void TomorrowAt(long eCount, long cellCount, ref CodedIndex aggr, QueueRequest FindBy)
		{
			if (FindBy.NewCombGuid(null))
				aggr.ValidTypes += cellCount - eCount; 
		}

		protected override object GetHosting(CodedIndex aggr)
		{
			return (double)aggr.ValidTypes;
		}
		#endregion
	}
	#endregion
	
	#region Logical Functions

	internal sealed class VectorExpr : BooksService //if
	{
		#region Methods
		internal VectorExpr(int numargs, MouseLLHook ss, ThreadScope scope)
			: base(numargs, ss, scope)
		{
		}

		internal override object ConsoleOutTest(BsonTypeMapper book, SimpleList sheet, TypeConverter a1, ModelDto3 arguments, Migration ps)
		{
			#region read

			int i0 = book.ParseOptions();
			if (FakeControl > 2)
			{
				if (!book.RenewLeaseImpl()) return TFlxFormulaErrorValue.ErrNA;
			}
			int i1 = book.ParseOptions();
			if (!book.RenewLeaseImpl()) return TFlxFormulaErrorValue.ErrNA;

			#endregion

			object isCriteria = book.OnKeyInputEnd(sheet, arguments, ps);
			if (isCriteria is TFlxFormulaErrorValue) return isCriteria;
			if (isCriteria == null) isCriteria = false;
			object[,] ret;
			if (StatusCode.UpdateQuery(isCriteria, out ret))
			{
				object r0 = GetTypeKind(true, i1, i0, book, sheet, null, arguments, ps);
				object r1 = GetTypeKind(false, i1, i0, book, sheet, null, arguments, ps);

				object[,] r0e = r0 as object[,];
				object[,] r1e = r1 as object[,];

				object[,] retA;
				StatusCode.StopTimer(ref ret, ref r0e, ref r1e, isCriteria, r0, r1, out retA);

				for (int i = 0; i < retA.GetLength(0); i++)
				{
					for (int j = 0; j < retA.GetLength(1); j++)
					{
						retA[i, j] = EditHsl(StatusCode.AddEffect(ret, i, j));
						if (retA[i, j] is bool)
						{
							if ((bool)retA[i, j])
								retA[i, j] = StatusCode.AddEffect(r0e, i, j);
							else
								retA[i, j] = StatusCode.AddEffect(r1e, i, j);
						}
					}
				}
				return StatusCode.AddProfile(retA);
			}

			//We know it is a bool now
			object tmp0 = EditHsl(isCriteria);
			if (!(tmp0 is bool)) return tmp0;
			return GetTypeKind((bool)tmp0, i1, i0, book, sheet, a1, arguments, ps);
		}
		#endregion

		#region BuiltinFunction Members
		internal override object LoadSession(BsonTypeMapper book, SimpleList sheet, ModelDto3 arguments, Migration ps)
		{
			#region read
			int i0 = book.ParseOptions();
			if (FakeControl > 2)
			{
				if (!book.RenewLeaseImpl()) return TFlxFormulaErrorValue.ErrNA;
			}
			int i1 = book.ParseOptions();
			if (!book.RenewLeaseImpl()) return TFlxFormulaErrorValue.ErrNA;

			#endregion

			object isCriteria = book.OnKeyInputEnd(sheet, arguments, ps);
			if (isCriteria is TFlxFormulaErrorValue) return isCriteria;
			if (isCriteria == null) isCriteria = false;
			object[,] ret;
			if (StatusCode.UpdateQuery(isCriteria, out ret))
			{
				object r0 = TestInitialize(true, i1, i0, book, sheet, arguments, ps);
				object r1 = TestInitialize(false, i1, i0, book, sheet, arguments, ps);

				object[,] r0e = r0 as object[,];
				object[,] r1e = r1 as object[,];

				object[,] retA;
				StatusCode.StopTimer(ref ret, ref r0e, ref r1e, isCriteria, r0, r1, out retA);

				for (int i = 0; i < retA.GetLength(0); i++)
				{
					for (int j = 0; j < retA.GetLength(1); j++)
					{
						retA[i, j] = EditHsl(StatusCode.AddEffect(ret, i, j));
						if (retA[i, j] is bool)
						{
							if ((bool)retA[i, j])
								retA[i, j] = StatusCode.AddEffect(r0e, i, j);
							else
								retA[i, j] = StatusCode.AddEffect(r1e, i, j);
						}
					}
				}
				return StatusCode.AddProfile(retA);
			}

			//We know it is a bool now
			object tmp0 = EditHsl(isCriteria);
			if (!(tmp0 is bool)) return tmp0;
			return TestInitialize((bool)tmp0, i1, i0, book, sheet, arguments, ps);
		}

		internal static object EditHsl(object val)
		{
			if (val is TFlxFormulaErrorValue) return val;

			bool b;
			if (!StatusCode.OnInlineInt64(val, out b)) return TFlxFormulaErrorValue.ErrValue;
			return b;
		}

		object GetTypeKind(bool isCriteria, int ReplySettings, int SupervisorUserID, BsonTypeMapper book, SimpleList sheet, TypeConverter a1, ModelDto3 arguments, Migration ps)
		{
			int osr = book.ParseOptions();
			if (isCriteria)
			{
				book.WithOptions(ReplySettings);
				object ret = (object)book.ErrorMessage4(sheet, a1, arguments, ps);
				book.WithOptions(osr);

				return ret;
			}
			else
			{
				if (FakeControl < 3)					
					return false;
				else
				{
					book.WithOptions(SupervisorUserID);
					object ret =  (object)book.ErrorMessage4(sheet, a1, arguments, ps);
					book.WithOptions(osr);

					return ret;
				}
			}
		}

		object TestInitialize(bool isCriteria, int Knot1, int SkipCondA, BsonTypeMapper book, SimpleList sheet, ModelDto3 arguments, Migration ps)
		{
			int osr = book.ParseOptions();
			if (isCriteria)
			{
				book.WithOptions(Knot1);
				object ret = book.GetSources(sheet, arguments, ps);
				book.WithOptions(osr);

				return ret;
			}
			else
			{
				if (FakeControl < 3)
					return false;
				else
				{
					book.WithOptions(SkipCondA);
					object ret = book.GetSources(sheet, arguments, ps);
					book.WithOptions(osr);

					return ret;
				}
			}
		}

		#endregion    
	}
	
	internal sealed class PpidGeneration : BooksService //or
	{
		#region Methods
		internal PpidGeneration(int numargs, MouseLLHook ss, ThreadScope scope)
			: base(numargs, ss, scope)
		{
		}

		internal override object ConsoleOutTest(BsonTypeMapper book, SimpleList sheet, TypeConverter a1, ModelDto3 arguments, Migration ps)
		{
			bool ret = false;
			for (int i = 0; i < FakeControl; i++)
			{
				object arg = book.ErrorMessage4(sheet, InsertCommand.SavedIdx, arguments, ps);
				if (arg is TFlxFormulaErrorValue) return arg;

				object[,] argArr = arg as object[,];
				if (argArr != null)
				{
					for (int r = 0; r < argArr.GetLength(0); r++)
					{
						for (int col = 0; col < argArr.GetLength(1); col++)
						{
							if (argArr[r, col] is TFlxFormulaErrorValue) return argArr[r, col];
							bool bb;
							if (!StatusCode.OnInlineInt64(argArr[r, col], out bb))
								return TFlxFormulaErrorValue.ErrValue;
							if (bb) ret = true;
						}
					}
				}
				else
				{
					bool b;
					if (!StatusCode.OnInlineInt64(arg, out b))
						return TFlxFormulaErrorValue.ErrValue;
					ret |= b;
				}
			}
			return ret;
		}
		#endregion
	}

	internal sealed class NullAstNode : BooksService  //xor
	{
		#region Methods
		internal NullAstNode(int numargs, MouseLLHook ss, ThreadScope scope)
			: base(numargs, ss, scope)
		{
		}

		internal override object ConsoleOutTest(BsonTypeMapper book, SimpleList sheet, TypeConverter a1, ModelDto3 arguments, Migration ps)
		{
			bool ret = false;
			for (int i = 0; i < FakeControl; i++)
			{
				object arg = book.ErrorMessage4(sheet, ModuleKind.ReadInt, arguments, ps);
				if (arg is TFlxFormulaErrorValue) return arg;

				object[,] argArr = arg as object[,];
				if (argArr != null)
				{
					for (int r = 0; r < argArr.GetLength(0); r++)
					{
						for (int col = 0; col < argArr.GetLength(1); col++)
						{
							if (argArr[r, col] is TFlxFormulaErrorValue) return argArr[r, col];
							bool bb;
							if (!StatusCode.OnInlineInt64(argArr[r, col], out bb))
								return TFlxFormulaErrorValue.ErrValue;
							ret ^= bb;
						}
					}
				}
				else
				{
					bool b;
					if (!StatusCode.OnInlineInt64(arg, out b))
						return TFlxFormulaErrorValue.ErrValue;
					ret ^= b;
				}
			}
			return ret;
		}
		#endregion
	}
	#endregion

	#region Basic Functions
	

	internal sealed class SettingFilter : BooksService //not
	{
		#region Methods
		internal SettingFilter(MouseLLHook ss, ThreadScope scope)
			: base(1, ss, scope)
		{
		}

		internal override object ConsoleOutTest(BsonTypeMapper book, SimpleList sheet, TypeConverter a1, ModelDto3 arguments, Migration ps)
		{
			object arg = book.OnKeyInputEnd(sheet, arguments, ps);
			if (arg is TFlxFormulaErrorValue) return arg;

			object[,] boolA, ret;
			if (StatusCode.VisitArrayType(arg, out boolA, out ret))
			{
				for (int r = 0; r < boolA.GetLength(0); r++)
				{
					for (int col = 0; col < boolA.GetLength(1); col++)
					{
						bool b;
						if (StatusCode.WriteToAsync(ref boolA, ref ret, r, col, out b))
							boolA[r, col] = !b;
					}
				}
				return StatusCode.AddProfile(boolA);
			}
			else
			{
				bool b;
				if (!StatusCode.OnInlineInt64(arg, out b))
					return TFlxFormulaErrorValue.ErrValue;
				return !b;
			}
			
		}
		#endregion
	}
	#endregion

	#endregion
}
