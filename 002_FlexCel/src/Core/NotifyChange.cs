/*
 * Models a tree of numeric expression nodes that can be evaluated, printed in prefix form,
 * compared by value and copied. Evaluation enters through EndSession, which counts depth in its
 * first argument and hands off to each node type's InsertUser. The operator nodes evaluate their
 * operands (ColumnContext, FastSerializer, Breakpoint) with RequestStartup and combine the
 * results. DeleteAsync joins the node's token from ClearDirtyFlag with the operand text from
 * GetRole. ClearPages copies a node by filling a fresh instance of the same concrete type through
 * IsBetterMatch; the leaf types GridFileStream and ExitStatement simply rebuild from their stored
 * value.
 */
using System;
using SizeInt = System.Int32;
using SizeUInt = System.Int32;
using PositionInt = System.Int32;
using System.Globalization;

namespace FlexCel.Core
{
	internal abstract class NotifyChange
	{
		protected abstract double InsertUser(int EmailAddress, TDrawingRelativeRect BackgroundFill, Guid PType);
		internal abstract string ClearDirtyFlag();
		internal abstract string GetRole();

		public abstract NotifyChange ClearPages(CV_cookietype CultureName);

		public double EndSession(int EmailAddress, TDrawingRelativeRect BackgroundFill, Guid PType)
		{
			// The first argument is a depth counter raised by one on each pass; once it exceeds
			// 1024 the result is 0 instead of another InsertUser call. Example: 1024 still
			// evaluates, passing 1025 on, while 1025 returns 0.
			if (EmailAddress > 1024) return 0;
			return InsertUser(EmailAddress + 1, BackgroundFill, PType);
		}

		protected static double TestMapSByte(double Radians)
		{
			// Converts radians to sixty-thousandths of a degree. Example: π/2 gives 90*60000 =
			// 5,400,000.
			return Radians * 180 / Math.PI * 60000;
		}

		protected static double VerifyAccess(double DefAngle)
		{
			// Inverse of TestMapSByte: 5,400,000 maps back to π/2 radians. The trigonometric nodes
			// use it to turn an operand in these units into radians.
			return DefAngle / 180 * Math.PI / 60000.0;
		}

		internal string DeleteAsync()
		{
			// Prefix text: the operator token, then the operand text. A GridFileStream holding 1.5
			// yields "val 1.5".
			return ClearDirtyFlag() + " " + GetRole();
		}
	}

	internal abstract class RuntimeVersion : TypeToken
	{
		internal SubDest FastSerializer;

		public override string ToString()
		{
			// Both operands are read without null checks, so both must be set before ToString is
			// called.
			return this.GetType().Name + "{" + ColumnContext.ToString() + ", " + FastSerializer.ToString() + "}";
		}

		internal override string GetRole()
		{
			return base.GetRole() + " " + FastSerializer.Concat();
		}

		public override bool Equals(object HtmlDataSource)
		{
			RuntimeVersion Editorconfig = HtmlDataSource as RuntimeVersion;
			if (Editorconfig == null) return false;

			if (!Equals(ColumnContext, Editorconfig.ColumnContext)) return false;
			if (!Equals(FastSerializer, Editorconfig.FastSerializer)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return Genders.UpdateValue(ColumnContext, FastSerializer);
		}

		public RuntimeVersion EnumMethods(RuntimeVersion SetTargetWordIndex, CV_cookietype HideIfPossible)
		{
			// Fills the caller's new instance, which is how each subclass's ClearPages keeps its
			// concrete type. These operands are not null-checked before IsBetterMatch, unlike the
			// SubDest copies in the other types.
			SetTargetWordIndex.ColumnContext = ColumnContext.IsBetterMatch(HideIfPossible);
			SetTargetWordIndex.FastSerializer = FastSerializer.IsBetterMatch(HideIfPossible);
			return SetTargetWordIndex;
		}
	}

	internal abstract class TypeTreeNode : RuntimeVersion
	{
		internal SubDest Breakpoint;

		public override string ToString()
		{
			return this.GetType().Name + "{" + ColumnContext.ToString() + ", " + FastSerializer.ToString() + ", " + Breakpoint.ToString() + "}";
		}

		internal override string GetRole()
		{
			return base.GetRole() + " " + Breakpoint.Concat();
		}

		public override bool Equals(object OneAndNoArgs)
		{
			TypeTreeNode Editorconfig = OneAndNoArgs as TypeTreeNode;
			if (Editorconfig == null) return false;

			if (!Equals(ColumnContext, Editorconfig.ColumnContext)) return false;
			if (!Equals(FastSerializer, Editorconfig.FastSerializer)) return false;
			if (!Equals(Breakpoint, Editorconfig.Breakpoint)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return Genders.UpdateValue(ColumnContext, FastSerializer, Breakpoint);
		}

		public TypeTreeNode TestAndNoArgs(TypeTreeNode BinaryTreeDepth, CV_cookietype CakeSlice)
		{
			BinaryTreeDepth.ColumnContext = ColumnContext.IsBetterMatch(CakeSlice);
			BinaryTreeDepth.FastSerializer = FastSerializer.IsBetterMatch(CakeSlice);
			BinaryTreeDepth.Breakpoint = Breakpoint.IsBetterMatch(CakeSlice);
			return BinaryTreeDepth;
		}

	}

	internal class KeyUtil : TypeTreeNode
	{
		protected override double InsertUser(int NeedTime, TDrawingRelativeRect WeakHandleWithResurrectBehavior, Guid IsSpecialName)
		{
			// Computes first + second − third. Example: 5, 3 and 2 give 6.
			return ColumnContext.RequestStartup(NeedTime, WeakHandleWithResurrectBehavior, IsSpecialName) +
				FastSerializer.RequestStartup(NeedTime, WeakHandleWithResurrectBehavior, IsSpecialName) -
				Breakpoint.RequestStartup(NeedTime, WeakHandleWithResurrectBehavior, IsSpecialName);
		}

		internal override string ClearDirtyFlag()
		{
			return "+-";
		}

		public override NotifyChange ClearPages(CV_cookietype PageLocation)
		{
			return this.TestAndNoArgs(new KeyUtil(), PageLocation);
		}
	}

	internal class MyBitVector : TypeTreeNode
	{
		protected override double InsertUser(int PasswordChar, TDrawingRelativeRect IntProperty2, Guid IsReadOnly)
		{
			// Divides the sum of the first two operands by the third. With double arithmetic a
			// zero divisor gives infinity or NaN rather than an exception. Example: 4, 2 and 3
			// give 2.
			return (ColumnContext.RequestStartup(PasswordChar, IntProperty2, IsReadOnly) + FastSerializer.RequestStartup(PasswordChar, IntProperty2, IsReadOnly)) / Breakpoint.RequestStartup(PasswordChar, IntProperty2, IsReadOnly);
		}

		internal override string ClearDirtyFlag()
		{
			return "+/";
		}

		public override NotifyChange ClearPages(CV_cookietype BorrowCheckOnly)
		{
			return this.TestAndNoArgs(new MyBitVector(), BorrowCheckOnly);
		}
	}

	internal class AnchorSegment : TypeTreeNode
	{
		protected override double InsertUser(int MemoSaveFail, TDrawingRelativeRect IsUnicodeClass, Guid ShowReadMe)
		{
			// A first operand above zero selects FastSerializer's value, otherwise Breakpoint's.
			// Zero, negatives and NaN all take the else branch, since NaN > 0 is false. Only the
			// chosen branch is evaluated.
			if (ColumnContext.RequestStartup(MemoSaveFail, IsUnicodeClass, ShowReadMe) > 0)
				return FastSerializer.RequestStartup(MemoSaveFail, IsUnicodeClass, ShowReadMe);
			else
				return Breakpoint.RequestStartup(MemoSaveFail, IsUnicodeClass, ShowReadMe);
		}

		internal override string ClearDirtyFlag()
		{
			return "?:";
		}

		public override NotifyChange ClearPages(CV_cookietype DestColumnName)
		{
			return this.TestAndNoArgs(new AnchorSegment(), DestColumnName);
		}
	}

	internal class BlueFixture : TypeTreeNode
	{
		protected override double InsertUser(int FastModInsert, TDrawingRelativeRect SubFlags, Guid CreateACopy)
		{
			// Atan2 takes Breakpoint as y and FastSerializer as x, so ColumnContext is scaled by
			// x/√(x²+y²). Example: ColumnContext 10, FastSerializer 3 and Breakpoint 4 give 10*3/5
			// = 6.
			return ColumnContext.RequestStartup(FastModInsert, SubFlags, CreateACopy) * Math.Cos(Math.Atan2(Breakpoint.RequestStartup(FastModInsert, SubFlags, CreateACopy), FastSerializer.RequestStartup(FastModInsert, SubFlags, CreateACopy)));
		}

		internal override string ClearDirtyFlag()
		{
			return "cat2";
		}

		public override NotifyChange ClearPages(CV_cookietype HideChartAxis)
		{
			return this.TestAndNoArgs(new BlueFixture(), HideChartAxis);
		}
	}

	internal class ResultHelper : RuntimeVersion
	{
		protected override double InsertUser(int IsAttached, TDrawingRelativeRect CommentTxt, Guid LayerName)
		{
			// The second operand is an angle in sixty-thousandths of a degree, which VerifyAccess
			// converts to radians. Example: 10 and 3,600,000 (60 degrees) give about 5.
			return ColumnContext.RequestStartup(IsAttached, CommentTxt, LayerName) * Math.Cos(VerifyAccess(FastSerializer.RequestStartup(IsAttached, CommentTxt, LayerName)));
		}

		internal override string ClearDirtyFlag()
		{
			return "cos";
		}

		public override NotifyChange ClearPages(CV_cookietype Change)
		{
			return this.EnumMethods(new ResultHelper(), Change);
		}
	}

	internal class CtorMapper : RuntimeVersion
	{
		protected override double InsertUser(int IsInfoEnabled, TDrawingRelativeRect Initializer, Guid IntProperty2)
		{
			return Math.Max(ColumnContext.RequestStartup(IsInfoEnabled, Initializer, IntProperty2), FastSerializer.RequestStartup(IsInfoEnabled, Initializer, IntProperty2));
		}

		internal override string ClearDirtyFlag()
		{
			return "max";
		}

		public override NotifyChange ClearPages(CV_cookietype SubEcho)
		{
			return this.EnumMethods(new CtorMapper(), SubEcho);
		}
	}

	internal class TableEntity : RuntimeVersion
	{
		protected override double InsertUser(int IsBsonDocument, TDrawingRelativeRect ActiveEvals, Guid SentAddressDict)
		{
			return Math.Min(ColumnContext.RequestStartup(IsBsonDocument, ActiveEvals, SentAddressDict), FastSerializer.RequestStartup(IsBsonDocument, ActiveEvals, SentAddressDict));
		}

		internal override string ClearDirtyFlag()
		{
			return "min";
		}

		public override NotifyChange ClearPages(CV_cookietype Clients)
		{
			return this.EnumMethods(new TableEntity(), Clients);
		}
	}

	internal class GuidMapping : TypeTreeNode
	{
		protected override double InsertUser(int WindowName, TDrawingRelativeRect Height, Guid IsRequired)
		{
			// Sine counterpart of BlueFixture. Example: ColumnContext 10, FastSerializer 3 and
			// Breakpoint 4 give 10*4/5 = 8.
			return ColumnContext.RequestStartup(WindowName, Height, IsRequired) * Math.Sin(Math.Atan2(Breakpoint.RequestStartup(WindowName, Height, IsRequired), FastSerializer.RequestStartup(WindowName, Height, IsRequired)));
		}

		internal override string ClearDirtyFlag()
		{
			return "sat2";
		}

		public override NotifyChange ClearPages(CV_cookietype OutputPath)
		{
			return this.TestAndNoArgs(new GuidMapping(), OutputPath);
		}
	}

	internal class JsonOutput : RuntimeVersion
	{
		protected override double InsertUser(int IsUnicodeClass, TDrawingRelativeRect IsReadOnly, Guid MoveLayerDown)
		{
			// Example: 10 and 1,800,000 (30 degrees) give about 5.
			return ColumnContext.RequestStartup(IsUnicodeClass, IsReadOnly, MoveLayerDown) * Math.Sin(VerifyAccess(FastSerializer.RequestStartup(IsUnicodeClass, IsReadOnly, MoveLayerDown)));
		}

		internal override string ClearDirtyFlag()
		{
			return "sin";
		}

		public override NotifyChange ClearPages(CV_cookietype PageLocation)
		{
			return this.EnumMethods(new JsonOutput(), PageLocation);
		}
	}

	internal class JaggedArray : TypeToken
	{
		protected override double InsertUser(int CopyContext, TDrawingRelativeRect IntPtr2, Guid IntProperty)
		{
			// Has a single operand and derives from TypeToken directly. A negative operand gives
			// NaN from Math.Sqrt.
			return Math.Sqrt(ColumnContext.RequestStartup(CopyContext, IntPtr2, IntProperty));
		}

		internal override string ClearDirtyFlag()
		{
			return "sqrt";
		}

		public override NotifyChange ClearPages(CV_cookietype CopyContext)
		{
			return this.ToUTCTime(new JaggedArray(), CopyContext);
		}
	}

	internal class HsvColor : RuntimeVersion
	{
		protected override double InsertUser(int OnceProp, TDrawingRelativeRect PendingPackages, Guid TransitionHandler)
		{
			// Example: 10 and 2,700,000 (45 degrees) give about 10. Near 90 degrees the tangent
			// grows without bound.
			return ColumnContext.RequestStartup(OnceProp, PendingPackages, TransitionHandler) * Math.Tan(VerifyAccess(FastSerializer.RequestStartup(OnceProp, PendingPackages, TransitionHandler)));
		}

		internal override string ClearDirtyFlag()
		{
			return "tan";
		}

		public override NotifyChange ClearPages(CV_cookietype HttpNotFound)
		{
			return this.EnumMethods(new HsvColor(), HttpNotFound);
		}
	}

	internal class GridFileStream : NotifyChange
	{
		readonly double Latency;

		internal GridFileStream(double Value)
		{
			Latency = Value;
		}

		protected override double InsertUser(int IsVisible, TDrawingRelativeRect IsBackground, Guid EnclosingTypeName)
		{
			// Constant leaf: returns the stored number whatever the depth and other arguments are.
			return Latency;
		}

		public double IgnoreFailures
		{
			get { return Latency; }
		}

		public override string ToString()
		{
			return Latency.ToString(CultureInfo.InvariantCulture);
		}

		internal override string ClearDirtyFlag()
		{
			return "val";
		}

		internal override string GetRole()
		{
			// Invariant culture keeps a period as the decimal separator whatever the current
			// locale, so 1.5 is written "1.5" rather than "1,5".
			return Convert.ToString(Latency, CultureInfo.InvariantCulture);
		}

		public override bool Equals(object OverridesX)
		{
			GridFileStream Editorconfig = OverridesX as GridFileStream;
			if (Editorconfig == null) return false;

			if (!Equals(Latency, Editorconfig.Latency)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return Genders.UpdateValue(Latency);
		}

		public override NotifyChange ClearPages(CV_cookietype PairwiseUnique)
		{
			// The value is readonly, so the copy wraps the same number and ignores the argument.
			return new GridFileStream(Latency);
		}
	}

	internal class ExitStatement : NotifyChange
	{
		private readonly string TypeParams;

		internal ExitStatement(string NofollowExternalLinks)
		{
			TypeParams = NofollowExternalLinks;
		}

		protected override double InsertUser(int Humidity, TDrawingRelativeRect IsRequired, Guid DocTreeURI)
		{
			// Text leaf: evaluates to 0 and prints only its stored string. Because its token is
			// empty, DeleteAsync yields a leading space before that string.
			return 0;
		}

		internal override string ClearDirtyFlag()
		{
			return "";
		}

		internal override string GetRole()
		{
			return TypeParams;
		}

		public override bool Equals(object MessageLog)
		{
			ExitStatement Editorconfig = MessageLog as ExitStatement;
			if (Editorconfig == null) return false;

			if (!Equals(TypeParams, Editorconfig.TypeParams)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return Genders.UpdateValue(TypeParams);
		}

		public override NotifyChange ClearPages(CV_cookietype PageLocation)
		{
			return new ExitStatement(TypeParams);
		}
	}

}
