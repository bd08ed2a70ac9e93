/*
 * Defines formula symbol classes whose TryGetType reads argument values through
 * ChangePassword.PeekByte or helper methods and returns either a result or a
 * TFlxFormulaErrorValue. CSDemo holds a result type and a function spec, registers itself in a
 * TextMap, and hands out per-type copies through Test3655Case3. ErrorCallback and ManProcSymMips
 * apply a per-value function to a scalar, or cell by cell over arrays, and turn exceptions into
 * error values. SessionTypes folds numeric arguments into one running double, with BaseSetup
 * supplying the fold step, and broadcasts arrays cell by cell; its TestDayOfWeek path instead
 * builds a total and a count in a CryptoKeyRow, which subclasses turn into an average, a count or
 * a root of a product. Between helpers, ErrInaccessible serves as the "no error" signal.
 */
using System;
using System.Globalization;

namespace FlexCel.Core
{
	/// <summary>
	/// Two-operand symbol with a private constructor, so the shared ValidUsername field holds its
	/// only instance.
	/// </summary>
	internal class DockItemStatus : DiscardedSym
	{
		private DockItemStatus() : base(2)
		{
		}

		internal override OAuthProvider IsNotId 
		{
			get
			{
				return OAuthProvider.NullableOfT;
			}
		}

		/// <summary>
		/// Reads two values in turn and returns the first error value it meets; otherwise the pair
		/// goes to HandleSubAny, with the value read first passed first.
		/// </summary>
		internal override object TryGetType(ChangePassword ResultType, DoubleOps AppBarHeight, MisfireHandler ServicePath, TEvalState WorkerId, CodeTimer OriginalPoint)
		{
			object o1 = ResultType.PeekByte(AppBarHeight, ServicePath, WorkerId, OriginalPoint); 
			if (o1 is TFlxFormulaErrorValue) return o1; 
			object o2 = ResultType.PeekByte(AppBarHeight, ServicePath, WorkerId, OriginalPoint);  
			if (o2 is TFlxFormulaErrorValue) return o2;  
			return ServicePath.HandleSubAny(o1, o2, AppBarHeight.TableName);
		}

		internal override object GetSetting3(ChangePassword Result, DoubleOps ShowText, TEvalState Trampoline, CodeTimer PositionId)
		{
			ParserService arrX1 = null; 
			object[, ] arrC1 = null; 
			// InMonth signals success with ErrInaccessible; any other value is an error and is
			// returned unchanged.
			TFlxFormulaErrorValue err = NotFound.InMonth(Result, ShowText, Trampoline, PositionId, out arrX1, out arrC1, false); 
			if (err != TFlxFormulaErrorValue.ErrInaccessible) return err; 

			ParserService arrX2 = null; 
			err = NotFound.InMonth(Result, ShowText, Trampoline, PositionId, out arrX2, out arrC1, false); 
			if (err != TFlxFormulaErrorValue.ErrInaccessible) return err; 

			// The second result is merged into the first through CheckModifiers, and the first
			// object is what the caller receives.
			arrX1.CheckModifiers(arrX2);
			return arrX1;
		}

		internal static readonly DockItemStatus ValidUsername = new DockItemStatus();

	}

	/// <summary>
	/// Symbol whose result type can be reassigned in place; evaluating it never computes a value.
	/// </summary>
	internal sealed class SudoOption : NotFound
	{
		private OAuthProvider theType;

		internal SudoOption(int line, OAuthProvider type) : base(line)
		{
			theType = type;
		}

		internal override OAuthProvider IsNotId 
		{
			get
			{
				return theType;
			}
		}

		/// <summary>
		/// Unlike CSDemo, this changes the type of this instance and returns it, so every holder of
		/// the reference sees the new type; Wrapper is not consulted.
		/// </summary>
		internal override NotFound Test3655Case3(OAuthProvider ReturnType, TextMap Wrapper)
		{
			theType = ReturnType;
			return this;
		}

		/// <summary>
		/// Flags the formula as too complex through EndChange and yields ErrNA without reading any
		/// argument.
		/// </summary>
		internal override object TryGetType(ChangePassword Repository, DoubleOps ShowInAggregateResults, MisfireHandler ErrorEntry, TEvalState Prefix, CodeTimer NewEndDate)
		{
			ShowInAggregateResults.EndChange(TUnsupportedFormulaErrorType.FormulaTooComplex, string.Empty);
			return TFlxFormulaErrorValue.ErrNA;
		}

		/// <summary>
		/// Equal only when the base check passes and the other symbol is also a SudoOption with the
		/// same OldParameter and the same type.
		/// </summary>
		internal override bool MyExCommand(NotFound ITfoIfm)
		{
			if (!base.MyExCommand(ITfoIfm)) return false;
			SudoOption Sym = ITfoIfm as SudoOption;
			if (Sym == null) return false;
			return Sym.OldParameter == this.OldParameter && Sym.theType == this.theType;
		}
	}

	/// <summary>
	/// Pairs the function spec a symbol will keep with the TextMap it registers in; when StartVC is
	/// null, registration is skipped.
	/// </summary>
	internal struct TrampolineSym
	{
		internal TextMap StartVC;
		internal TFunctionSpec AsyncMethod;

		internal TrampolineSym(TFunctionSpec BehaviorData, TextMap TagPrefix)
		{
			AsyncMethod = BehaviorData;
			StartVC = TagPrefix;
		}
	}

	/// <summary>
	/// Base for function symbols that remember a result type and a TFunctionSpec; copies for other
	/// result types are cached in a TextMap keyed by the spec's TokenStoreData, the type and an
	/// integer.
	/// </summary>
	internal abstract class CSDemo : NotFound
	{
		private OAuthProvider ZeroOrOne;

		[Borrower]
		protected TFunctionSpec FdFamily;

		protected CSDemo(int line, OAuthProvider type, TrampolineSym SObj) : base(line)
		{
			ZeroOrOne = type;
			FdFamily = SObj.AsyncMethod;

			// Registers this instance under TokenStoreData, type and line, so that Test3655Case3
			// can later find it instead of cloning.
			if (SObj.StartVC != null) SObj.StartVC.LinkedAccounts(SObj.AsyncMethod.TokenStoreData, type, line, this);
		}

		internal override OAuthProvider IsNotId 
		{
			get
			{
				return ZeroOrOne;
			}
		}

		/// <summary>
		/// Changes the type of this instance in place, whereas Test3655Case3 leaves this instance
		/// unchanged when asked for another type.
		/// </summary>
		internal override void ShowNoMeetings(OAuthProvider RetType)
		{
			this.ZeroOrOne = RetType;
		}


		/// <summary>
		/// Returns this when the type already matches, then any copy Wrapper holds for the same
		/// spec, type and OldParameter; only otherwise does it make a shallow MemberwiseClone with
		/// the new type and register it, so repeated requests for one type yield one shared copy.
		/// The clone shares FdFamily and every other reference field with the original.
		/// </summary>
		internal override NotFound Test3655Case3(OAuthProvider ReturnType, TextMap Wrapper)
		{
			if (ReturnType == ZeroOrOne) return this;

			CSDemo Sym;
			if (Wrapper.EchoEntry(FdFamily.TokenStoreData, ReturnType, OldParameter, out Sym)) return Sym;

			Sym = (CSDemo)(this.MemberwiseClone());
			Sym.ZeroOrOne = ReturnType;

			Wrapper.LinkedAccounts(FdFamily.TokenStoreData, ReturnType, OldParameter, Sym);

			return Sym;
		}

		internal override NotFound DefineParam()
		{
			return this;
		}

		internal TFunctionSpec BuildResultEx()
		{
			return FdFamily;
		}

		internal override bool MyExCommand(NotFound Command)
		{
			CSDemo Sym = Command as CSDemo;
			if (Sym == null) return false;
			// FdFamily is compared by reference, so two symbols built from equal but distinct
			// specs are not equal.
			if (Sym.ZeroOrOne != ZeroOrOne || Sym.OldParameter != OldParameter || !object.ReferenceEquals(Sym.FdFamily, FdFamily)) return false;
			return true;

		}
	}

	/// <summary>
	/// Applies TestField to one double per argument; when any argument yields an array, the call is
	/// repeated for every cell of a combined array.
	/// </summary>
	internal abstract class ErrorCallback : CSDemo
	{
		protected abstract object TestField(double[] Args, bool ReThrow);

		protected ErrorCallback(int line, OAuthProvider type, TrampolineSym SObj) : base(line, type, SObj)
		{
		}

		internal override object TryGetType(ChangePassword Globales, DoubleOps Options, MisfireHandler LanguageFilter, TEvalState SmtpServer, CodeTimer CurrentUser)
		{
			// Val holds one scalar per argument and Fres holds the same argument's array form, if
			// it has one; both are indexed by argument position.
			double[] Val = new double[OldParameter];
			object[][,] Fres = new object[OldParameter][,];
			// SmartBind runs before any argument is read and may change or replace Val; the
			// default does nothing.
			SmartBind(ref Val);
			bool DoNext = false;
			for (int i = 0; i < OldParameter; i++)
			{
				// A non-null return from AddJoin is an error result and stops evaluation before
				// later arguments are read.
				object o = AddJoin(Globales, Options, SmtpServer, CurrentUser, ref Val[i], out Fres[i]);
				if (o != null) return o;
				if (Fres[i] != null) DoNext = true;
			}

			if (DoNext)
			{
				// k and l start at 1 and are widened by ForOverArray as each adjacent pair of
				// arguments is compared, giving the row and column count of the result.
				int k = 1;
				int l = 1;
				checked
				{
					for (int j = 0; j < OldParameter - 1; j++)
					{
						ForOverArray(ref Fres[j], ref Fres[j + 1], Val[j], Val[j + 1], ref k, ref l);
					}
				}
				
				object[,] VarC = new object[k, l];
				checked
				{
					for (int j = 0; j < VarC.GetLength(0); j++)
					{
						for (int t = 0; t < VarC.GetLength(1); t++)
						{
							bool vOk = true;
							for (int i = 0; i < OldParameter; i++)
							{
								// VerifyISeqCons loads each argument's value for cell (j, t) into
								// Val; if any argument fails, TestField is not called for that
								// cell.
								if (!VerifyISeqCons(ref VarC, ref Fres[i], j, t, out Val[i], Options.TableName))
								{
									vOk = false;
									break;
								}
							}

							if (!vOk) continue;
							try
							{
								// Exceptions are mapped per cell, so one bad cell does not abort
								// the array: FlexCelException gives ErrNA, FormatException
								// ErrValue, OverflowException ErrNum, other ArithmeticException
								// such as division by zero ErrValue, and
								// ArgumentOutOfRangeException ErrNum. OverflowException derives
								// from ArithmeticException, so its earlier catch is what gives it
								// ErrNum instead of ErrValue.
								VarC[j, t] = TestField(Val, Options.TableName);
							}
							catch (FlexCelException)
							{
								VarC[j, t] = TFlxFormulaErrorValue.ErrNA;
							}
							catch (FormatException)
							{
								VarC[j, t] = TFlxFormulaErrorValue.ErrValue;
							}
							catch (OverflowException)
							{
								VarC[j, t] = TFlxFormulaErrorValue.ErrNum;
							}
							catch (ArithmeticException)
							{
								VarC[j, t] = TFlxFormulaErrorValue.ErrValue;
							}
							catch (ArgumentOutOfRangeException)
							{
								VarC[j, t] = TFlxFormulaErrorValue.ErrNum;
							}
						}
					}
				}

				return CreateFolder(VarC);
			}
			// On the scalar path TestField is called with no catch, so its exceptions reach the
			// caller.
			return TestField(Val, Options.TableName);
		}

		protected virtual void SmartBind(ref double[] Args)
		{
		}
	}

	/// <summary>
	/// One-argument symbol that applies CanPaste to the argument's text, cell by cell when the
	/// argument yields an array.
	/// </summary>
	internal abstract class ManProcSymMips : CSDemo
	{
		protected abstract object CanPaste(string PunctBase, bool AlwaysVisibleName);

		protected ManProcSymMips(OAuthProvider type, TrampolineSym SObj) : base(1, type, SObj)
		{
		}

		internal override object TryGetType(ChangePassword Field, DoubleOps TriggerFlags, MisfireHandler LowerLeftIndex, TEvalState Modifiers, CodeTimer EndOffset)
		{
			string txt = String.Empty;
			object[,] vY;
			// RuleForEach fills either txt for a single value or vY for an array; a non-null
			// return is an error and is passed back.
			object err = RuleForEach(Field, TriggerFlags, Modifiers, EndOffset, ref txt, out vY);
			if (err != null) return err;

			if (vY != null)
			{
				object[,] Vout = new object[vY.GetLength(0), vY.GetLength(1)];
				for (int r = 0; r < Vout.GetLength(0); r++)
				{
					for (int c = 0; c < Vout.GetLength(1); c++)
					{
						// ComputeHashKey extracts the text of cell (r, c); when it returns false,
						// CanPaste is skipped for that cell. The exceptions from each cell are
						// mapped to errors the same way as in ErrorCallback.
						if (!ComputeHashKey(ref Vout, ref vY, r, c, out txt)) continue;
						try
						{
							Vout[r, c] = CanPaste(txt, TriggerFlags.TableName);
						}
						catch (FlexCelException)
						{
							Vout[r, c] = TFlxFormulaErrorValue.ErrNA;
						}
						catch (FormatException)
						{
							Vout[r, c] = TFlxFormulaErrorValue.ErrValue;
						}
						catch (OverflowException)
						{
							Vout[r, c] = TFlxFormulaErrorValue.ErrNum;
						}
						catch (ArithmeticException)
						{
							Vout[r, c] = TFlxFormulaErrorValue.ErrValue;
						}
						catch (ArgumentOutOfRangeException)
						{
							Vout[r, c] = TFlxFormulaErrorValue.ErrNum;
						}
					}
				}
				return CreateFolder(Vout);
			}
			// In the scalar case, exceptions from CanPaste are not caught here.
			return CanPaste(txt, TriggerFlags.TableName);
		}

	}

	internal abstract class SessionTypes : CSDemo
	{
		/// <summary>
		/// InitException is the index of the first argument consumed; Ifaces and MetaWrite store
		/// the constructor's ignoreEmpty and unaryToZero flags.
		/// </summary>
		protected int InitException;
		protected bool Ifaces;
		protected bool MetaWrite;
		internal SessionTypes(int line, OAuthProvider type, TrampolineSym SObj, int from, bool ignoreEmpty, bool unaryToZero) : 
			base(line, type, SObj)
		{
			this.InitException = from;
			this.Ifaces = ignoreEmpty;
			this.MetaWrite = unaryToZero;
		}


		/// <summary>
		/// Folds arguments into res through WhenCompleteDo and BaseSetup; once an argument is kept
		/// as an array, Vx takes over, and every later value, scalar or array, is folded into each
		/// cell.
		/// </summary>
		internal override object TryGetType(ChangePassword Data, DoubleOps Options, MisfireHandler LanguageSettings, TEvalState Missing, CodeTimer ContentType)
		{
			bool first = true;
			double res = 0;
			object[,] Vx = null;
			bool[,] IgnoreErrors = null;

			// Wrapped is forced true during evaluation and restored in finally, even when an error
			// returns early or an exception is thrown.
			bool oldWrap = Missing.Wrapped;
			Missing.Wrapped = true;
			try
			{
				for (int i = InitException; i < OldParameter; i++)
				{
					// PQQPTermType is cleared before each read, so the flag tested below comes
					// only from this argument's evaluation.
					Missing.PQQPTermType = false;
					object vr = Data.PeekByte(Options, LanguageSettings, Missing, ContentType);
					object[,] arr = vr as object[,];
					// An array is reduced to one value through GetEmptyString unless evaluation
					// set PQQPTermType and Test1x2x0 accepts the array; only then is it folded
					// cell by cell.
					if (arr != null && (!Missing.PQQPTermType || !Test1x2x0(arr))) 
					{
						vr = LanguageSettings.GetEmptyString(arr); 
					}
					else if (arr != null) 
					{
						StringFromYaml(Options, LanguageSettings, Missing, ContentType, first, res, ref Vx, ref IgnoreErrors, vr, arr);
						continue;
					}

					if (Vx == null) 
					{
						TFlxFormulaErrorValue vo = WhenCompleteDo(vr, Options, LanguageSettings, ref res, ref first);
						// In scalar mode the first error stops the fold and is returned; in array
						// mode errors are stored per cell instead.
						if (vo != TFlxFormulaErrorValue.ErrInaccessible) return vo;
					}
					else
					{
						TimeFind(Options, LanguageSettings, Vx, IgnoreErrors, vr, null);
					}
				}
			}
			finally
			{
				Missing.Wrapped = oldWrap;
			}

			// With no counted argument res stays 0, so the result is 0.
			if (Vx != null) return Vx;
			return res;
		}

		/// <summary>
		/// Enters or continues array mode. The first array sizes Vx and seeds each cell with the
		/// scalar result so far and the current first flag, so values folded before the array still
		/// count in every cell.
		/// </summary>
		private void StringFromYaml(DoubleOps Options, MisfireHandler LanguageSettings, TEvalState Missing, CodeTimer ContentType,
			bool first, double res, ref object[,] Vx, ref bool[,] IgnoreErrors, object vr, object[,] arr)
		{
			if (Vx == null)
			{
				Vx = new object[arr.GetLength(0), arr.GetLength(1)];
				IgnoreErrors = new bool[arr.GetLength(0), arr.GetLength(1)];
				for (int ii = 0; ii < Vx.GetLength(0); ii++)
				{
					checked
					{
						for (int jj = 0; jj < Vx.GetLength(1); jj++)
						{
							IgnoreErrors[ii, jj] = first;
							Vx[ii, jj] = res;
						}
					}
				}
			}
			else
			{
				// Vx and IgnoreErrors are created together, so a non-null Vx without flags is an
				// internal error.
				if (IgnoreErrors == null) FlxMessages.ThrowException(FlxErr.ErrInternal);
				int vsize1 = Vx.GetLength(0);
				int vsize2 = Vx.GetLength(1);
				int atsize1 = arr.GetLength(0);
				int atsize2 = arr.GetLength(1);

				// Each dimension is merged with GetMessage; Vx is rebuilt when either size
				// changes, copying with broadcast wherever the old size was 1.
				int AcceptsMaxSize1 = GetMessage(vsize1, atsize1);
				int AcceptsMaxSize2 = GetMessage(vsize2, atsize2);
				if (AcceptsMaxSize1 != vsize1 ||  AcceptsMaxSize2 != vsize2)
				{
					//Expand
					if (AcceptsMaxSize1 > vsize1 || AcceptsMaxSize2 > vsize2)
					{
						// IgnoreErrors is rebuilt only when a dimension grows; when sizes only
						// shrink, the old and larger flag array still covers every index of the
						// new Vx.
						bool[,] newBEx = new bool[AcceptsMaxSize1, AcceptsMaxSize2];
						bool step1 = IgnoreErrors.GetLength(0) == 1;
						bool step2 = IgnoreErrors.GetLength(1) == 1;
						checked
						{
							for (int i = 0; i < newBEx.GetLength(0); i++)
							{
								for (int j = 0; j < newBEx.GetLength(1); j++)
								{
									int i1 = step1 ? 0 : i;
									int j1 = step2 ? 0 : j;
									newBEx[i, j] = IgnoreErrors[i1, j1];
								}
							}
						}
						IgnoreErrors = newBEx;
					}

					object[,] newVx = new object[AcceptsMaxSize1, AcceptsMaxSize2];
					bool step12 = Vx.GetLength(0) == 1;
					bool step22 = Vx.GetLength(1) == 1;
					checked
					{
						for (int i = 0; i < newVx.GetLength(0); i++)
						{
							for (int j = 0; j < newVx.GetLength(1); j++)
							{
								int i1 = step12 ? 0 : i;
								int j1 = step22 ? 0 : j;
								newVx[i, j] = Vx[i1, j1];
							}
						}
					}
					Vx = newVx;
				}
			}

			object[,] newVr = new object[arr.GetLength(0), arr.GetLength(1)];
			for (int i = 0; i < newVr.GetLength(0); i++)
			{
				for (int j = 0; j < newVr.GetLength(1); j++)
				{
					// Each element is converted through HandleTake before folding, while scalar
					// arguments are folded as read.
					newVr[i, j] = ModelProcessor.HandleTake(Options, LanguageSettings, Missing, ContentType, arr[i, j]);
				}
			}
			TimeFind(Options, LanguageSettings, Vx, IgnoreErrors, vr, newVr);

		}

		/// <summary>
		/// Merges one dimension of the running result (vsx) with one of a new array (vsa): a size
		/// of 1 on either side takes the other size, and otherwise the smaller size wins. For
		/// example, 1 and 4 give 4, 3 and 2 give 2, and 5 and 1 give 5. The result never exceeds
		/// vsa unless vsa is 1, which keeps TimeFind's indexing in range.
		/// </summary>
		private int GetMessage(int vsx, int vsa)
		{
			checked
			{
				if (vsa == 1) return vsx;
				else
				{
					if (vsa < vsx || vsx == 1) return vsa;
					else return vsx;
				}
			}
		}

		/// <summary>
		/// Folds one value into every cell of Vx: either the scalar vr or the matching element of
		/// arr2, reusing row or column 0 when arr2 has size 1 in that dimension. Cells that already
		/// hold an error stay unchanged; the others get the new total or the error WhenCompleteDo
		/// reports.
		/// </summary>
		private void TimeFind(DoubleOps Options, MisfireHandler LanguageSettings, object[,] Vx, bool[,] IgnoreErrors, object vr, object[,] arr2)
		{
			checked
			{
				for (int i = 0; i < Vx.GetLength(0); i++)
				{
					for (int j = 0; j < Vx.GetLength(1); j++)
					{
						if (Vx[i, j] is TFlxFormulaErrorValue) continue;
						double v = (double)Vx[i, j];
						object vv = vr;
						if (arr2 != null)
						{
							int ii = arr2.GetLength(0) == 1 ? 0 : i;
							int jj = arr2.GetLength(1) == 1 ? 0 : j;

							vv = arr2[ii, jj];
						}

						TFlxFormulaErrorValue err = WhenCompleteDo(vv, Options, LanguageSettings, ref v, ref IgnoreErrors[i, j]);
						if (err != TFlxFormulaErrorValue.ErrInaccessible) Vx[i, j] = err;
						else Vx[i, j] = v;
					}
				}

			}
		}

		/// <summary>
		/// Returns an incoming error as is, skips null, and skips FoodTypeInfo when MetaWrite is
		/// set; anything else must convert through LookupPrefix, or ErrValue is returned. On
		/// success BaseSetup updates res1 and the flag is cleared, so BaseSetup sees true only for
		/// the first counted value.
		/// </summary>
		private TFlxFormulaErrorValue WhenCompleteDo(object vr, DoubleOps Options, MisfireHandler LanguageSettings, ref double res1, ref bool ignoreEmpty1)
		{
			if (vr is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)vr;
			if (vr != null && (!MetaWrite || !(vr is FoodTypeInfo)))
			{
				double d;
				if (NotFound.LookupPrefix(vr, out d, Options.TableName))
				{
					BaseSetup(d, ref res1, ignoreEmpty1, LanguageSettings);
					ignoreEmpty1 = false;
				}
				else return TFlxFormulaErrorValue.ErrValue;
			}
			return TFlxFormulaErrorValue.ErrInaccessible;
		}

		/// <summary>
		/// Turns the CryptoKeyRow from Matching into a result: the count when SkipEmpty is set,
		/// otherwise total divided by count, with ErrDiv0 when nothing was counted. For example,
		/// total 6 and count 2 give 3. SkipEmpty is also passed on as InFont, so in that mode error
		/// arguments do not end the scan early.
		/// </summary>
		internal object InitEdge(ChangePassword Vout, DoubleOps Options, MisfireHandler LanguageFilter, TEvalState Missing, CodeTimer CurrentBlock, bool SkipEmpty)
		{
			object v = Matching(Vout, Options, LanguageFilter, Missing, CurrentBlock, SkipEmpty, false);
			if (v is TFlxFormulaErrorValue) return v;
			CryptoKeyRow sc = v as CryptoKeyRow;
			if (sc == null) return TFlxFormulaErrorValue.ErrNA;
			if (SkipEmpty) return (double)sc.WasIdle;
			if (sc.WasIdle == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return sc.SendSignal / sc.WasIdle;
		}

		internal object Matching(ChangePassword Vout, DoubleOps Options, MisfireHandler LanguageFilter, TEvalState Missing, CodeTimer CurrentBlock, bool InFont, bool NoSum)
		{
			// MetaWrite is passed as TestDayOfWeek's third parameter and Ifaces as its fourth.
			return TestDayOfWeek(OldParameter, InitException, MetaWrite, Ifaces, Vout, Options, LanguageFilter, Missing, CurrentBlock, InFont, NoSum);
		}


		/// <summary>
		/// Scans the arguments once, keeping a running total and a count g; nested CryptoKeyRow
		/// values add their own total and count directly. With NoSum, the first counted value
		/// starts the total and later ones multiply it, so values 2 and 8 give total 16 and count
		/// 2. The checked block makes an overflow of g throw OverflowException.
		/// </summary>
		protected static object TestDayOfWeek(int OldParameter, int from, bool ignoreEmpty, bool unaryToZero, ChangePassword Vout, DoubleOps Options, MisfireHandler LanguageFilter, 
			TEvalState Missing, CodeTimer CurrentBlock, bool InFont, bool NoSum)
		{
			long g = 0;
			double res = 0;
			checked
			{
				for (int j = from; j < OldParameter; j++)
				{
					object vr = Vout.PeekByte(Options, LanguageFilter, Missing, CurrentBlock);
					if (!InFont && vr is TFlxFormulaErrorValue) return vr;
					object[,] arr = vr as object[,];
					if (arr != null) 
					{
						vr = LanguageFilter.GetEmptyString(arr); 
						if (!InFont && vr is TFlxFormulaErrorValue) return vr;
					}

					var v = vr as CryptoKeyRow;
					if (v != null)
					{
						if (NoSum && g > 0)
						{
							if (v.WasIdle > 0) res *= v.SendSignal;
						}
						else
						{
							res += v.SendSignal;
						}
						g += v.WasIdle;
						continue;
					}

					// With the third flag false, a FoodTypeInfo counts as 0.
					if (vr is FoodTypeInfo && !ignoreEmpty) vr = 0d;

					vr = BeforeSelf(vr, Options.TableName);
					
					// With the fourth flag set, BeforeSelf's result is narrowed: true and false
					// become 1 and 0, and any other non-null value that is not a double becomes 0,
					// so strings never reach the text parsing below.
					if (unaryToZero)
					{
						if (vr is bool) vr = ((bool)vr) ? 1d : 0d;
						else if (vr != null && !(vr is double)) vr = 0d;
					}

					string str = vr as string;
					if (!string.IsNullOrEmpty(str))
					{
						double dt;
						// Text is tried first as a number in the current culture, then as a date
						// converted through FlxDateTime.ToOADate; text that fits neither is not
						// counted.
						if (KVPair.FixUpOldFormat(str, CultureInfo.CurrentCulture, out dt)) vr = dt;
						else
						{
							DateTime d;
							if (KVPair.SpeedTest(str, Options.TableName, out d)) vr = FlxDateTime.ToOADate(d, Options.TableName);
						}
					}

					if (vr is double)
					{
						// In product mode a value of 0 or less gives ErrNum.
						if (NoSum && (double)vr <= 0) return TFlxFormulaErrorValue.ErrNum; 
						if (NoSum && g > 0) res *= (double)vr;
						else res += (double)vr;
						g++;
					}
				}
				return new CryptoKeyRow(res, g);
			}
		}

		internal virtual void BaseSetup(double d, ref double res1, bool ignoreEmpty1, MisfireHandler LanguageSettings)
		{
		}

	}

	/// <summary>
	/// Running total and count passed between fold steps; the combining methods build new objects
	/// and add the counts with checked arithmetic.
	/// </summary>
	internal class CryptoKeyRow
	{
		public double SendSignal;
		public long WasIdle;
		public bool RootFrame;
		public TFlxFormulaErrorValue OrderId;

		public CryptoKeyRow(double Total, long Count)
		{
			this.SendSignal = Total;
			this.WasIdle = Count;
			this.RootFrame = false;
		}

		internal CryptoKeyRow GenTypedArgs(CryptoKeyRow val)
		{
			return new CryptoKeyRow(SendSignal + val.SendSignal, checked(WasIdle + val.WasIdle));
		}

		/// <summary>
		/// Multiplies the totals, treating a side with count 0 as absent and returning the other
		/// object itself rather than a copy.
		/// </summary>
		internal CryptoKeyRow SetMaxAge(CryptoKeyRow val)
		{
			checked
			{
				if (WasIdle == 0) return val;
				if (val.WasIdle == 0) return this;
				return new CryptoKeyRow(SendSignal * val.SendSignal, WasIdle + val.WasIdle);
			}
		}

		internal CryptoKeyRow GetHypothesis(CryptoKeyRow val, double Row)
		{
			checked
			{
				return new CryptoKeyRow(SendSignal + val.SendSignal, WasIdle + val.WasIdle);
			}
		}

		internal CryptoKeyRow ParseFormData(CryptoKeyRow Val, double Printer, int CatchExceptions)
		{
			checked
			{
				return new CryptoKeyRow(SendSignal + Val.SendSignal, WasIdle + Val.WasIdle);
			}
		}

		internal CryptoKeyRow MethodCallTest(CryptoKeyRow Val, double OpenTime)
		{
			checked
			{
				return new CryptoKeyRow(SendSignal + Val.SendSignal, WasIdle + Val.WasIdle);
			}
		}
	}

    /// <summary>
    /// Averages the counted values through InitEdge and gives ErrDiv0 when nothing is counted.
    /// </summary>
    internal sealed class ArraySeq_float : SessionTypes
    {
        internal ArraySeq_float(int line, OAuthProvider type, TrampolineSym SObj) : base(line, type, SObj, 0, false, false)
        {
        }

        internal override object TryGetType(ChangePassword Data, DoubleOps Options, MisfireHandler LanguageSettings, TEvalState Missing, CodeTimer CurrentBlock)
        {
            return InitEdge(Data, Options, MongoClient.TrueExpr, Missing, CurrentBlock, false);
        }
    }

    /// <summary>
    /// Same average, but with Ifaces set, so Matching's fourth flag counts booleans as 1 or 0 and
    /// other non-double values as 0.
    /// </summary>
    internal sealed class TimerScheduler : SessionTypes
    {
        internal TimerScheduler(int line, OAuthProvider type, TrampolineSym SObj) : base(line, type, SObj, 0, true, false)
        {
        }

        internal override object TryGetType(ChangePassword Data, DoubleOps Options, MisfireHandler LanguageSettings, TEvalState Missing, CodeTimer CurrentBlock)
        {
            return InitEdge(Data, Options, MongoClient.SelectItem, Missing, CurrentBlock, false);
        }
    }

    /// <summary>
    /// Takes the count-th root of the product that Matching builds in product mode, the geometric
    /// mean: 2 and 8 give the square root of 16, which is 4. When no value is counted, the result
    /// is ErrNum.
    /// </summary>
    internal sealed class UsageVector : SessionTypes
    {
        internal UsageVector(int line, OAuthProvider type, TrampolineSym SObj) : base(line, type, SObj, 0, false, false)
        {
        }

        internal override object TryGetType(ChangePassword Data, DoubleOps Options, MisfireHandler LanguageFilter, TEvalState Missing, CodeTimer CurrentBlock)
        {
            object v = this.Matching(Data, Options, SystemStreams.BlendMode, Missing, CurrentBlock, false, true);
            if (v is TFlxFormulaErrorValue) return v;
            CryptoKeyRow sc = v as CryptoKeyRow;
            if (sc == null) return TFlxFormulaErrorValue.ErrNA;
            if (sc.WasIdle == 0) return TFlxFormulaErrorValue.ErrNum;
            return Math.Pow(sc.SendSignal, 1/((double)sc.WasIdle));
        }
    }

    /// <summary>
    /// Sums the arguments through the base fold; with MetaWrite set, FoodTypeInfo values are
    /// skipped.
    /// </summary>
    internal class PositionTagger : SessionTypes
    {
        internal PositionTagger(int line, OAuthProvider type, TrampolineSym SObj) : base(line, type, SObj, 0, false, true)
        {
        }

        internal override object TryGetType(ChangePassword Data, DoubleOps Options, MisfireHandler LanguageSettings, TEvalState Missing, CodeTimer CurrentBlock)
        {
            return base.TryGetType(Data, Options, TypeHelpers.JobType, Missing, CurrentBlock);
        }

        internal override void BaseSetup(double d, ref double res1, bool ignoreEmpty1, MisfireHandler LanguageSettings)
        {
            res1 += d;
        }
    }

    /// <summary>
    /// Sum of squares through the base fold: 3 and 4 give 9 + 16 = 25.
    /// </summary>
    internal class AzureADGraph : SessionTypes
    {
        internal AzureADGraph(int line, OAuthProvider type, TrampolineSym SObj) : base(line, type, SObj, 0, false, true)
        {
        }

        internal override object TryGetType(ChangePassword Data, DoubleOps Options, MisfireHandler LanguageSettings, TEvalState Missing, CodeTimer CurrentBlock)
        {
            return base.TryGetType(Data, Options, StringsFixture.EventsXml, Missing, CurrentBlock);
        }

        internal override void BaseSetup(double d, ref double res1, bool ignoreEmpty1, MisfireHandler settings)
        {
            res1 += d * d;
        }

    }

    /// <summary>
    /// Product through the base fold: the first value replaces the starting 0 through the
    /// first-value flag, and each later value multiplies, so 2, 3 and 4 give 2, 6 and 24.
    /// </summary>
    internal class OrderDto : SessionTypes
    {
        internal OrderDto(int line, OAuthProvider type, TrampolineSym SObj) : base(line, type, SObj, 0, false, true)
        {
        }

        internal override object TryGetType(ChangePassword Data, DoubleOps Options, MisfireHandler LanguageSettings, TEvalState Missing, CodeTimer CurrentBlock)
        {
            return base.TryGetType(Data, Options, DatabaseSetup.GreenChannel, Missing, CurrentBlock);
        }

        internal override void BaseSetup(double d, ref double res1, bool ignoreEmpty1, MisfireHandler LanguageSettings)
        {
            if (ignoreEmpty1) res1 = d;
            else
            {
                res1 *= d;
            }
        }
    }

    /// <summary>
    /// Returns the number of counted values, through InitEdge with SkipEmpty set.
    /// </summary>
    internal class StartBuilder : SessionTypes
    {
        internal StartBuilder(int line, OAuthProvider type, TrampolineSym SObj) : base(line, type, SObj, 0, false, false)
        {
        }

        internal override object TryGetType(ChangePassword Data, DoubleOps Options, MisfireHandler LanguageFilter, TEvalState Missing, CodeTimer CurrentBlock)
        {
            return InitEdge(Data, Options, FetchResponse.NamePrompt, Missing, CurrentBlock, true);
        }
    }


    /// <summary>
    /// Counts like StartBuilder, but with Ifaces set, so booleans and other non-null non-double
    /// values are counted as well.
    /// </summary>
    internal class InMemoryCache : SessionTypes
    {
        internal InMemoryCache(int line, OAuthProvider type, TrampolineSym SObj) : base(line, type, SObj, 0, true, false)
        {
        }

        internal override object TryGetType(ChangePassword Data, DoubleOps Options, MisfireHandler LanguageSettings, TEvalState Missing, CodeTimer CurrentBlock)
        {
            return InitEdge(Data, Options, EventsStream.ExpanderLabel, Missing, CurrentBlock, true);
        }
    }

    /// <summary>
    /// Same count as InMemoryCache, passing EventsStream.UlRvaStart as the handler.
    /// </summary>
    internal class HeightTreeNode : SessionTypes
    {
        internal HeightTreeNode(int line, OAuthProvider type, TrampolineSym SObj) : base(line, type, SObj, 0, true, false)
        {
        }

        internal override object TryGetType(ChangePassword Data, DoubleOps Options, MisfireHandler LanguageSettings, TEvalState Missing, CodeTimer CurrentBlock)
        {
            return InitEdge(Data, Options, EventsStream.UlRvaStart, Missing, CurrentBlock, true);
        }
    }

    /// <summary>
    /// Minimum through the base fold: the first value is taken through the first-value flag, and
    /// after that only smaller values replace it, so 5, 3 and 7 give 3.
    /// </summary>
    internal sealed class ProductShort : SessionTypes
    {
        internal ProductShort(int line, OAuthProvider type, TrampolineSym SObj) : base(line, type, SObj, 0, false, false)
        {
        }

        internal override void BaseSetup(double d, ref double res1, bool ignoreEmpty1, MisfireHandler LanguageSettings)
        {
            if (ignoreEmpty1 || d < res1) res1 = d;
        }

        internal override object TryGetType(ChangePassword Data, DoubleOps Options, MisfireHandler LanguageSettings, TEvalState Missing, CodeTimer CurrentBlock)
        {
            return base.TryGetType(Data, Options, APersistentMap.Ldloca, Missing, CurrentBlock);
        }
    }

    /// <summary>
    /// Minimum like ProductShort; Ifaces is set, but the base fold reads only MetaWrite, so it
    /// differs from ProductShort only in the handler it passes.
    /// </summary>
    internal sealed class MultiIndexBase : SessionTypes
    {
        internal MultiIndexBase(int line, OAuthProvider type, TrampolineSym SObj) : base(line, type, SObj, 0, true, false)
        {
        }

        internal override void BaseSetup(double d, ref double res1, bool ignoreEmpty1, MisfireHandler LanguageSettings)
        {
            if (ignoreEmpty1 || d < res1) res1 = d;
        }

        internal override object TryGetType(ChangePassword Data, DoubleOps Options, MisfireHandler LanguageSettings, TEvalState Missing, CodeTimer CurrentBlock)
        {
            return base.TryGetType(Data, Options, APersistentMap.CountryRow, Missing, CurrentBlock);
        }
    }
}
