/*
 * Holds two small families of types. VdirInput states compare by value and clone themselves
 * through ParseNullText: BulgeData holds four TFChunkWriter values, and CorSymAddrKind holds an
 * array of Deleted items. NodeWrapper nodes evaluate to doubles by recursing into their operands
 * through RenderHeroCard, with a depth limit in CreateCustom. Each node reports a short operator
 * name through VisitElement and copies itself through IsNested.
 */
using System;
using System.Drawing.Drawing2D;
using System.Resources;
using FlexCel.Render;

namespace FlexCel.Core
{
	#region TDeviceForResizedCalcs
	internal abstract class VdirInput
	{
		#region Abstract Methods
		/// <summary>
		/// BulgeData sets this to ShortParser.Reader2 in its constructor, and CorSymAddrKind
		/// requires it to match in Equals.
		/// </summary>
		internal ShortParser GlobalLogger;

        /// <summary>
        /// Creates a new clone of this state.
        /// </summary>
		public abstract VdirInput ParseNullText(PropertyGetter DatabasePath);

		#endregion
	}

	internal class BulgeData : VdirInput
	{
		#region Variables
		internal TFChunkWriter Secret;
		internal TFChunkWriter MaxEvents;
		internal TFChunkWriter TestRunner;
		internal TFChunkWriter DbPathEnv;
		#endregion

		internal BulgeData()
		{
			GlobalLogger = ShortParser.Reader2;
		}

		#region ITExcelOptionsState Members

		/// <summary>
		/// Compares the four writers with object.Equals, which treats two nulls as equal.
		/// GlobalLogger is not part of this comparison.
		/// </summary>
		public override bool Equals(object IsDebugEnabled)
		{
			BulgeData Tf = IsDebugEnabled as BulgeData;
			if (Tf == null) return false;

			if (!object.Equals(Secret, Tf.Secret)) return false;
			if (!object.Equals(MaxEvents, Tf.MaxEvents)) return false;
			if (!object.Equals(TestRunner, Tf.TestRunner)) return false;
			if (!object.Equals(DbPathEnv, Tf.DbPathEnv)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			// Hashes the same four fields that Equals compares.
			return ReadDirection.Except(Secret, MaxEvents, TestRunner, DbPathEnv);
		}

        /// <summary>
        /// Creates a copy of this object.
        /// </summary>
		public override VdirInput ParseNullText(PropertyGetter ClassSize)
		{
			// The copy gets Reader2 from the constructor rather than this object's GlobalLogger.
			// Null writers stay null, and the rest are copied through ReadImage.
			BulgeData Tf = new BulgeData();

			if (Secret != null) Tf.Secret = Secret.ReadImage(ClassSize);
			if (MaxEvents != null) Tf.MaxEvents = MaxEvents.ReadImage(ClassSize);
			if (TestRunner != null) Tf.TestRunner = TestRunner.ReadImage(ClassSize);
			if (DbPathEnv != null) Tf.DbPathEnv = DbPathEnv.ReadImage(ClassSize);

			return Tf;
		}

		#endregion
	}

	internal abstract class CorSymAddrKind: VdirInput
	{
		#region Variables
		internal Deleted[] CheckedState;
		#endregion

		#region ITExcelOptionsState Members
		internal CorSymAddrKind(Deleted[] DepartureTime)
		{
			CheckedState = DepartureTime;
		}

		/// <summary>
		/// A null array equals only a null array. Otherwise the lengths must match, and the
		/// elements are compared pairwise with !=.
		/// </summary>
		public override bool Equals(object IntProperty3)
		{
			CorSymAddrKind Tb = IntProperty3 as CorSymAddrKind;
			if (Tb == null || GlobalLogger != Tb.GlobalLogger) return false;

			if (Tb.CheckedState == null) return CheckedState == null;
			if (CheckedState == null) return false;

			if (CheckedState.Length != Tb.CheckedState.Length) return false;
			for (int i = 0; i < CheckedState.Length; i++)
				if (CheckedState[i] != Tb.CheckedState[i])
					return false;

			return true;
		}

		public override int GetHashCode()
		{
            return ReadDirection.Except(CheckedState);
		}

		/// <summary>
		/// Copies a CorSymAddrKind onto another one.
		/// </summary>
		internal CorSymAddrKind DependsOn(CorSymAddrKind DbAccessor, PropertyGetter StrokeColor)
		{
			if (CheckedState != null)
			{
				DbAccessor.CheckedState = new Deleted[CheckedState.Length];
				for (int i = 0; i < CheckedState.Length; i++)
					DbAccessor.CheckedState[i] = CheckedState[i].DoAsserts(StrokeColor);
			}

			return DbAccessor;
		}
		#endregion
	}
	#endregion

    #region Expression Parsing
    internal abstract class NodeWrapper
	{
		/// <summary>
		/// Each call passes depth plus one to ReplaceNode. Depth 1024 still evaluates, but 1025
		/// returns 0, which stops runaway recursion.
		/// </summary>
		public double CreateCustom(int Int32N, TDrawingRelativeRect AccessorRemove, System.Guid GlobalSettings)
		{
			if (Int32N > 1024) return 0;

			return ReplaceNode(Int32N + 1, AccessorRemove, GlobalSettings);
		}

		protected abstract double ReplaceNode(int PaddingRight, TDrawingRelativeRect RemoteUrl, System.Guid NodeData);

		internal abstract string VisitElement();

		internal abstract string AsAlpha();

		public abstract NodeWrapper IsNested(PropertyGetter RemoteUsername);

		/// <summary>
		/// Converts radians to 60000ths of a degree, so π/2 gives 90 × 60000 = 5,400,000. Expire
		/// performs the inverse conversion.
		/// </summary>
		protected double GetSymbolName(double Numbers)
		{
			return Numbers*180/Math.PI*60000;
		}

		protected double Expire(double IsForwardRef)
		{
			return IsForwardRef/180*Math.PI/60000;
		}

		internal string Rebuild()
		{
			return VisitElement() + " " + AsAlpha();
		}
	}

	internal class Builder : LinqExtensions
	{
		protected override double ReplaceNode(int RefundAmount, TDrawingRelativeRect CopyFrom, System.Guid Member4)
		{
			// Computes (first + second) / third. A zero divisor gives infinity or NaN under double
			// arithmetic rather than an exception.
			return (OperatorsMask.RenderHeroCard(RefundAmount, CopyFrom, Member4) + INDEXED.RenderHeroCard(RefundAmount, CopyFrom, Member4)) / Constant.RenderHeroCard(RefundAmount, CopyFrom, Member4);
		}

		internal override string VisitElement()
		{
			return "+/";
		}

		public override NodeWrapper IsNested(PropertyGetter Battery)
		{
			return DeleteFiles(new Builder(), Battery);
		}
	}

	internal class Defines : DeviceRequest
	{
		protected override double ReplaceNode(int Important, TDrawingRelativeRect ConsumedData, Guid VisitorPlugins)
		{
			return Math.Abs(OperatorsMask.RenderHeroCard(Important, ConsumedData, VisitorPlugins));
		}

		internal override string VisitElement()
		{
			return "abs";
		}

		public override NodeWrapper IsNested(PropertyGetter MojeIme)
		{
			return AddServer(new Defines(), MojeIme);
		}
	}

	internal class EffectHelper : GrandChild
	{
		protected override double ReplaceNode(int CommentUri, TDrawingRelativeRect NullableDouble, Guid TotalTime)
		{
			// Uses the second operand as y and the first as x, so x = 1 and y = 1 give 45 degrees,
			// or 2,700,000.
			return GetSymbolName(Math.Atan2(INDEXED.RenderHeroCard(CommentUri, NullableDouble, TotalTime), OperatorsMask.RenderHeroCard(CommentUri, NullableDouble, TotalTime)));
		}

		internal override string VisitElement()
		{
			return "at2";
		}

		public override NodeWrapper IsNested(PropertyGetter DeletedSize)
		{
			return ToRgbColor(new EffectHelper(), DeletedSize);
		}
	}

	internal class EofReached : LinqExtensions
	{
		protected override double ReplaceNode(int BoolPrimitive, TDrawingRelativeRect Tagline, Guid JustAInt32)
		{
			// Multiplies the first operand by the cosine of the angle atan2(third, second).
			return OperatorsMask.RenderHeroCard(BoolPrimitive, Tagline, JustAInt32) * Math.Cos(Math.Atan2(Constant.RenderHeroCard(BoolPrimitive, Tagline, JustAInt32), INDEXED.RenderHeroCard(BoolPrimitive, Tagline, JustAInt32)));
	    }

		internal override string VisitElement()
		{
			return "cat2";
		}

		public override NodeWrapper IsNested(PropertyGetter PreRequest)
		{
			return DeleteFiles(new EofReached(), PreRequest);
		}
	}
	#endregion
}
