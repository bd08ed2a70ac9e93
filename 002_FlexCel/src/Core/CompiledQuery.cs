/*
 * Builds a tree of numeric expression nodes. A leaf keeps a fixed double, and other nodes keep
 * one, two or three Health operands. Requires evaluates each operand with TestReadString and
 * combines the results with a Math function. Each concrete node names itself in AddImpl and copies
 * itself in TriggerResumed. To copy, it makes a fresh instance of its own type and passes it to a
 * base helper, which fills in DeleteNonce copies of the operands. Wrapper is an ordered list of
 * Health items that can also be looked up by name. HttpHelpers groups four optional Health values,
 * and ReadAllEvents is a list of NameContainer compared item by item.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// Keeps every added item in the order added, nulls and duplicates included. Only items with a
	/// non-null Enterprise are indexed by name. A later item with the same name replaces the
	/// earlier one in the lookup, but both stay in the list.
	/// </summary>
	internal class Wrapper
	{
		private readonly List<Health> Before;
		private readonly Dictionary<string, Health> CurrentNode;

		public Wrapper()
		{
			Before = new List<Health>();
			CurrentNode = new Dictionary<string, Health>();
		}

		public void EqualBytes(Health WhereKeyword)
		{
			Before.Add(WhereKeyword);
			if (WhereKeyword != null && WhereKeyword.Enterprise != null)
				CurrentNode[WhereKeyword.Enterprise] = WhereKeyword;
		}

		public int Notnull { get { return Before.Count; } }
		/// <summary>
		/// Returns null when nothing was added under that name. A null name makes
		/// Dictionary.TryGetValue throw.
		/// </summary>
		public Health FulfillAsync(string RootNamespace)
		{
			Health ToMember;
			if (!CurrentNode.TryGetValue(RootNamespace, out ToMember)) return null;

			return ToMember;
		}
		public Health this[int DeletedSize]
		{
			get { return Before[DeletedSize]; }
		}
		/// <summary>
		/// This public method lets foreach walk the items in the order they were added, although
		/// the class implements no enumerable interface.
		/// </summary>
		public IEnumerator<Health> GetEnumerator()
		{
			return Before.GetEnumerator();
		}

		/// <summary>
		/// Compares items position by position with object.Equals, so order matters and the name
		/// lookup is not compared. Two empty wrappers are equal.
		/// </summary>
		public override bool Equals(object Dispatched)
		{
			Wrapper wrv = Dispatched as Wrapper;
			if (wrv == null) return false;
			if (wrv.Notnull != Notnull) return false;
			for (int nRet = 0; nRet < Notnull; nRet++)
			{
				if (!Equals(this[nRet], wrv[nRet])) return false;
			}
			return true;
		}
		public override int GetHashCode()
		{
			// Hashes the items that Equals compares, so two equal instances hash the same.
			int Result = Notnull;
			foreach (Health v in Before)
			{
				// For two items that hash to 5 and 7, the result is 2*31+5 = 67, then 67*31+7 =
				// 2084. unchecked lets the value wrap around instead of throwing.
				unchecked { Result = Result * 31 + (v == null ? 0 : v.GetHashCode()); }
			}
			return Result;
		}
	}

	/// <summary>
	/// Base class for one-operand nodes. ToString and ApplyNavigator dereference ReadForStage, so
	/// it must be set before either is called. Equals accepts any EnumContainer and compares only
	/// ReadForStage.
	/// </summary>
	internal abstract class EnumContainer: KeyMatcher
	{
		internal Health ReadForStage;

		public override string ToString()
		{
			return GetType().Name + "{" + ReadForStage.ToString() + "}";
		}
		/// <summary>
		/// Subclasses add their own operands after this text, each separated by one space, in
		/// operand order.
		/// </summary>
		internal override string ApplyNavigator()
		{
			return ReadForStage.OptimizePng();
		}

		public override bool Equals(object YesterdayLower)
		{
			EnumContainer obj2 = YesterdayLower as EnumContainer;
			if (obj2 == null) return false;


			if (!object.Equals(ReadForStage, obj2.ReadForStage)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return LogLevel.TestReplaceAll(ReadForStage);
		}

		/// <summary>
		/// Puts a DeleteNonce copy of the operand into the new node and returns it, so a subclass
		/// only has to supply its own concrete type.
		/// </summary>
		public EnumContainer Stopped(EnumContainer Ellipsis, MongoDefaults ValueIndex)
		{
			Ellipsis.ReadForStage = ReadForStage.DeleteNonce(ValueIndex);
			return Ellipsis;
		}
	}

	/// <summary>
	/// Adds a second operand, NoOptimization. Equals here also requires the exact same runtime
	/// type, so a MockData and a SimpleCommand with the same operands are not equal.
	/// </summary>
	internal abstract class Constant: EnumContainer
	{
		internal Health NoOptimization;

		public override string ToString()
		{
			return GetType().Name + "{" + ReadForStage.ToString() + ", " + NoOptimization.ToString() + "}";
		}
		internal override string ApplyNavigator()
		{
			return base.ApplyNavigator() + " " + NoOptimization.OptimizePng();
		}

		public override bool Equals(object StatusLine)
		{
			Constant obj2 = StatusLine as Constant;
			if (obj2 == null) return false;
			if (obj2.GetType() != GetType()) return false;


			if (!object.Equals(ReadForStage, obj2.ReadForStage)) return false;
			if (!object.Equals(NoOptimization, obj2.NoOptimization)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return LogLevel.TestReplaceAll(ReadForStage, NoOptimization);
		}

		public Constant ClearRedoStack(Constant IsSubClass, MongoDefaults Flags64)
		{
			IsSubClass.ReadForStage = ReadForStage.DeleteNonce(Flags64);
			IsSubClass.NoOptimization = NoOptimization.DeleteNonce(Flags64);
			return IsSubClass;
		}
	}

	/// <summary>
	/// Adds a third operand, Octoface. Equals needs only a SqlDataContext and does not repeat the
	/// exact-type test from Constant. So a DummySource and an XmlBamlText with the same operands
	/// compare equal.
	/// </summary>
	internal abstract class SqlDataContext: Constant
	{
		internal Health Octoface;

		public override string ToString()
		{
			return GetType().Name + "{" + ReadForStage.ToString() + ", " + NoOptimization.ToString() + ", " + Octoface.ToString() + "}";
		}
		internal override string ApplyNavigator()
		{
			return base.ApplyNavigator() + " " + Octoface.OptimizePng();
		}

		public override bool Equals(object PromptText)
		{
			SqlDataContext obj2 = PromptText as SqlDataContext;
			if (obj2 == null) return false;


			if (!object.Equals(ReadForStage, obj2.ReadForStage)) return false;
			if (!object.Equals(NoOptimization, obj2.NoOptimization)) return false;
			if (!object.Equals(Octoface, obj2.Octoface)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return LogLevel.TestReplaceAll(ReadForStage, NoOptimization, Octoface);
		}

		public SqlDataContext YieldChars(SqlDataContext UtcIssued, MongoDefaults MediaPath)
		{
			var Content = UtcIssued;
			Content.ReadForStage = ReadForStage.DeleteNonce(MediaPath);
			Content.NoOptimization = NoOptimization.DeleteNonce(MediaPath);
			Content.Octoface = Octoface.DeleteNonce(MediaPath);
			return Content;
		}
	}

	internal class DummySource: SqlDataContext
	{
		protected override double Requires(int AllNodes, TDrawingRelativeRect Param1, Guid Clippy)
		{
			// With the operand values r, x and y, this returns r*cos(atan2(y, x)); note that Atan2
			// takes the third operand first. For r = 2, x = 1, y = 1, atan2 is π/4 and the result
			// is about 1.414.
			return this.ReadForStage.TestReadString(AllNodes, Param1, Clippy) * System.Math.Cos(System.Math.Atan2(Octoface.TestReadString(AllNodes, Param1, Clippy), NoOptimization.TestReadString(AllNodes, Param1, Clippy)));
		}
		internal override string AddImpl()
		{
			return "cat2";
		}

		public override KeyMatcher TriggerResumed(MongoDefaults BaseAdress)
		{
			return YieldChars(new DummySource(), BaseAdress);
		}
	}

	internal class SnippetElement: Constant
	{
		protected override double Requires(int ServiceManager, TDrawingRelativeRect InnerFormat, Guid AsBsonDateTime)
		{
			// The second operand's value goes through OnStop before the cosine is taken, and the
			// result is then multiplied by the first operand.
			return this.ReadForStage.TestReadString(ServiceManager, InnerFormat, AsBsonDateTime) * System.Math.Cos(OnStop(NoOptimization.TestReadString(ServiceManager, InnerFormat, AsBsonDateTime)));
		}
		internal override string AddImpl()
		{
			return "cos";
		}

		public override KeyMatcher TriggerResumed(MongoDefaults OrderId)
		{
			return ClearRedoStack(new SnippetElement(), OrderId);
		}
	}

	internal class MockData: Constant
	{
		protected override double Requires(int IsOnProvider, TDrawingRelativeRect RBraceToken, Guid ToolbarOrder)
		{
			// Both operands are evaluated before the larger value is picked.
			return System.Math.Max(this.ReadForStage.TestReadString(IsOnProvider, RBraceToken, ToolbarOrder), NoOptimization.TestReadString(IsOnProvider, RBraceToken, ToolbarOrder));
		}
		internal override string AddImpl()
		{
			return "max";
		}

		public override KeyMatcher TriggerResumed(MongoDefaults ParentSpaceId)
		{
			return ClearRedoStack(new MockData(), ParentSpaceId);
		}
	}

	internal class SimpleCommand: Constant
	{
		protected override double Requires(int BlobContext, TDrawingRelativeRect CurrentDomain, Guid Cancel)
		{
			return System.Math.Min(this.ReadForStage.TestReadString(BlobContext, CurrentDomain, Cancel), NoOptimization.TestReadString(BlobContext, CurrentDomain, Cancel));
		}
		internal override string AddImpl()
		{
			return "min";
		}

		public override KeyMatcher TriggerResumed(MongoDefaults CurrentVal)
		{
			return ClearRedoStack(new SimpleCommand(), CurrentVal);
		}
	}

	internal class SubSubDest: SqlDataContext
	{
		protected override double Requires(int SelectedNodes, TDrawingRelativeRect SpaRoom1, Guid ImageLoader)
		{
			// Returns sqrt(a²+b²+c²) of the three operand values. For 1, 2 and 2 this is sqrt(9) =
			// 3.
			return System.Math.Sqrt(System.Math.Pow(this.ReadForStage.TestReadString(SelectedNodes, SpaRoom1, ImageLoader), 2) + System.Math.Pow(NoOptimization.TestReadString(SelectedNodes, SpaRoom1, ImageLoader), 2) + System.Math.Pow(Octoface.TestReadString(SelectedNodes, SpaRoom1, ImageLoader), 2));
		}
		internal override string AddImpl()
		{
			return "mod";
		}

		public override KeyMatcher TriggerResumed(MongoDefaults AffectedEntity)
		{
			return YieldChars(new SubSubDest(), AffectedEntity);
		}
	}

	internal class XmlBamlText: SqlDataContext
	{
		protected override double Requires(int PrivateGetter, TDrawingRelativeRect OutputValues, Guid SubType)
		{
			// Uses the same operand order as DummySource, but takes the sine: r*sin(atan2(y, x)).
			// For r = 2, x = 1, y = 1 the result is about 1.414.
			return this.ReadForStage.TestReadString(PrivateGetter, OutputValues, SubType) * System.Math.Sin(System.Math.Atan2(Octoface.TestReadString(PrivateGetter, OutputValues, SubType), NoOptimization.TestReadString(PrivateGetter, OutputValues, SubType)));
		}
		internal override string AddImpl()
		{
			return "sat2";
		}

		public override KeyMatcher TriggerResumed(MongoDefaults MainRuleSet)
		{
			return YieldChars(new XmlBamlText(), MainRuleSet);
		}
	}

	internal class CustomStore: EnumContainer
	{
		protected override double Requires(int ForeignKeys, TDrawingRelativeRect FileID, Guid MaxDepth)
		{
			// Math.Sqrt returns NaN for a negative operand value instead of throwing.
			return System.Math.Sqrt(this.ReadForStage.TestReadString(ForeignKeys, FileID, MaxDepth));
		}
		internal override string AddImpl()
		{
			return "sqrt";
		}

		public override KeyMatcher TriggerResumed(MongoDefaults Attendee)
		{
			return Stopped(new CustomStore(), Attendee);
		}

	}

	/// <summary>
	/// A leaf node with a fixed double. Requires ignores all of its arguments and returns that
	/// value, and TriggerResumed makes a new node with the same value.
	/// </summary>
	internal class SimpleServer: KeyMatcher
	{
		readonly double KeepAlive;

		internal SimpleServer(double CreateDirs)
		{
			KeepAlive = CreateDirs;
		}

		protected override double Requires(int IsDefaultValue, TDrawingRelativeRect LastName, Guid NumberReturned)
		{
			return KeepAlive;
		}

		public double InitialValue { get { return KeepAlive; } }

		public override string ToString()
		{
			// The invariant culture always writes a '.' decimal point, so 1.5 becomes "1.5" in
			// every locale.
			return KeepAlive.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
		internal override string AddImpl()
		{
			return "val";
		}
		internal override string ApplyNavigator()
		{
			return Convert.ToString(KeepAlive, System.Globalization.CultureInfo.InvariantCulture);
		}
		public override bool Equals(object WasDisposed)
		{
			SimpleServer obj2 = WasDisposed as SimpleServer;
			if (obj2 == null) return false;

			// object.Equals on boxed doubles calls Double.Equals, so two NaN values are equal
			// here, unlike with ==.
			if (!object.Equals(KeepAlive, obj2.KeepAlive)) return false;

			return true;
		}
		public override int GetHashCode()
		{
			return LogLevel.TestReplaceAll(KeepAlive);
		}

		public override KeyMatcher TriggerResumed(MongoDefaults IsFlaged)
		{
			return new SimpleServer(KeepAlive);
		}
	}

	/// <summary>
	/// Each of the four values may be null. Equals treats two nulls as equal. GetCharAt copies only
	/// the non-null values with DeleteNonce and leaves the rest null.
	/// </summary>
	internal class HttpHelpers
	{
		internal Health IListOfT;
		internal Health HTBOTTOMRIGHT;
		internal Health VS2010Solution;
		internal Health NamespaceStack;

		public override bool Equals(object StartOver)
		{
			HttpHelpers c2 = StartOver as HttpHelpers;
			if (c2 == null) return false;

			if (!object.Equals(IListOfT, c2.IListOfT)) return false;
			if (!object.Equals(HTBOTTOMRIGHT, c2.HTBOTTOMRIGHT)) return false;
			if (!object.Equals(VS2010Solution, c2.VS2010Solution)) return false;
			if (!object.Equals(NamespaceStack, c2.NamespaceStack)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return LogLevel.TestReplaceAll(IListOfT, HTBOTTOMRIGHT, VS2010Solution, NamespaceStack);
		}

		public HttpHelpers GetCharAt(MongoDefaults OpeningBracket)
		{
			HttpHelpers c2 = new HttpHelpers();
			if (IListOfT != null) c2.IListOfT = IListOfT.DeleteNonce(OpeningBracket);
			if (HTBOTTOMRIGHT != null) c2.HTBOTTOMRIGHT = HTBOTTOMRIGHT.DeleteNonce(OpeningBracket);
			if (VS2010Solution != null) c2.VS2010Solution = VS2010Solution.DeleteNonce(OpeningBracket);
			if (NamespaceStack != null) c2.NamespaceStack = NamespaceStack.DeleteNonce(OpeningBracket);
			return c2;
		}
	}

	/// <summary>
	/// Two lists are equal when their counts match and each pair of items, in order, matches with
	/// object.Equals.
	/// </summary>
	internal class ReadAllEvents: List<NameContainer>
	{
		public override bool Equals(object FormIndex)
		{
			ReadAllEvents wrv = FormIndex as ReadAllEvents;
			if (wrv == null) return false;
			if (wrv.Count != Count) return false;
			for (int nRet = 0; nRet < Count; nRet++)
			{
				if (!Equals(this[nRet], wrv[nRet])) return false;
			}
			return true;
		}
		public override int GetHashCode()
		{
			// Hashes the items that Equals compares, so two equal lists hash the same.
			int Result = Count;
			foreach (NameContainer v in this)
			{
				unchecked { Result = Result * 31 + (v == null ? 0 : v.GetHashCode()); }
			}
			return Result;
		}
	}
}
