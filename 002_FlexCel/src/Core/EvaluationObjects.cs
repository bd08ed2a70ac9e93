using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using FlexCel.Core;
using System.Globalization;
using FlexCel.XlsAdapter;
using FlexCel.Render;
using System.Drawing;
using FlexCel.Pdf;
#if (WPF)
using StringFormat = FlexCel.Core.TextFormattingRunProperties;
using Color = FlexCel.Core.TCompactColor;
#elif(WINFORMS)
using Color = System.Drawing.Color;
using StringFormat = System.Drawing.StringFormat;
#else
using StringFormat = FlexCel.Core.TextFormattingRunProperties;
using Color = FlexCel.Core.TCompactColor;
#endif

namespace FlexCel.Core
{
    internal class BundleObject
    {
        private readonly List<TFChunkManager> UserInput;

        private readonly Dictionary<string, TFChunkManager> InputDocument; //this can exist or not.

        public TFChunkManager BadRequest(String key)
        {
            if (!InputDocument.TryGetValue(key, out TFChunkManager name)) return null;
            return name;
        }
        public int Count { get { return UserInput.Count; } }
        public TFChunkManager this[int index] { get { return UserInput[index]; } }

        public BundleObject()
        {
            UserInput = new List<TFChunkManager>();
            InputDocument = new Dictionary<string, TFChunkManager>();
        }

        public void CreateModel(TFChunkManager item)
        {
            UserInput.Add(item);
            if (item != null && item.MinSpin != null)
            {
                InputDocument[item.MinSpin] = item;
            }
        }

        public IEnumerator<TFChunkManager> GetEnumerator()
        {
            return UserInput.GetEnumerator();
        }

        public override bool Equals(object obj)
        {
            BundleObject other = obj as BundleObject;
            if (other == null) return false;
            if (other.Count != Count) return false;

			for (int i = 0; i < this.Count; i++)
            {
                if (!Object.Equals(this[i], other[i])) return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int Result = Count;
                for (int i = 0; i < Count; i++)
                {
                    Result = Result * 31 + (this[i] == null ? 0 : this[i].GetHashCode());
                }
                return Result;
            }
        }
    }

    internal class TFChunkManager
	{
		internal string MinSpin;
		internal Launchpad2 HashLock;

		internal double Margin;
		internal System.Guid ConstantScope;

		internal TFChunkManager(String label, Launchpad2 formula)
		{
			MinSpin = label;
			HashLock = formula;
		}

		internal double ReadUInt32(int nestingLevel, TDrawingRelativeRect context, System.Guid contextId)
		{
            if (this.ConstantScope == contextId) return this.Margin;
			Margin = HashLock.Addition(nestingLevel, context, contextId);
			ConstantScope = contextId;
            return this.Margin;
        }

		internal double FatalFormat(TDrawingRelativeRect rect, Guid contextId, double length, double width)
		{
			//x.Length * pt.width / pt.Length
			double s = this.ReadUInt32(0, rect, contextId);
			if (length != 0) s = (width * s) / length;
			return s/12700;
		}

		internal double GetLinuxPath(TDrawingRelativeRect rect, Guid contextId, double length)
		{
			//x.Left + x.Width * pt.width / pt.Length
			double s = this.ReadUInt32(0, rect, contextId);
			if (length != 0) s = (rect.Width * s) / length;
			return (rect.Left + s) / 12700;
		}

		internal double AddContent(TDrawingRelativeRect rect, Guid contextId, double length)
		{
			//x.Top + x.Height * pt.width / pt.Length
			double s = this.ReadUInt32(0, rect, contextId);
			if (length != 0) s = (rect.Height * s) / length;
			return (rect.Top + s) / 12700;
		}

		internal string OnInlineBranch()
		{
			if (MinSpin != null) return MinSpin;
			return Convert.ToString(HashLock.Addition(0, new TDrawingRelativeRect(0, 0, 0, 0), Guid.NewGuid()), CultureInfo.InvariantCulture);
		}

		public override string ToString()
		{
			return "[" + MinSpin + ": (" + HashLock.ToString() + ")] ";
		}

		public override bool Equals(object obj)
		{
			TFChunkManager other = obj as TFChunkManager;
			if (other == null) return false;
			if (!Object.Equals(MinSpin, other.MinSpin)) return false;
			if (!Object.Equals(HashLock, other.HashLock)) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

        public TFChunkManager UnsetPrelight(TShapeGeometry nodes)
        {
            if (MinSpin != null && nodes.PushObject(MinSpin, false, out TFChunkManager popularResult)) return popularResult;
            return new TFChunkManager(MinSpin, this.HashLock.TestEditBlue(nodes));
        }

        public void GetBrush(Guid contextId, double value)
		{
			ConstantScope = contextId;
			Margin = value;
		}
	}

	internal abstract class Launchpad2
	{
		protected abstract double StoreElements(int nestingLevel, TDrawingRelativeRect context, Guid contextId);
		internal abstract string GetFdgRules();
		internal abstract string TryParse();

		#region Methods
        public double Addition(int nestingLevel, TDrawingRelativeRect context, Guid contextId)
		{
			if (nestingLevel > 1024) return 0;
			return StoreElements(nestingLevel + 1, context, contextId);
		}

		public abstract Launchpad2 TestEditBlue(TShapeGeometry nodes);

		protected static double OnSave(double radians)
		{
			return ((radians) * 180 / Math.PI) * 60000;
		}

		protected static double TraceTransfer(double angle)
		{
			return ((angle) / 180 * Math.PI) / 60000;
		}
		#endregion

		internal string BeforeTestRun()
		{
			return GetFdgRules() + ' ' + TryParse();
		}
	}

	internal abstract class MsgMessage: Launchpad2
	{
		internal TFChunkManager Typearg;

		internal MsgMessage(TFChunkManager argument)
		{
			Typearg = argument;
		}
		public override string ToString()
		{
			return GetType().Name + '{' + Typearg.ToString() + '}';
		}
		internal override string TryParse()
		{
			return this.Typearg.OnInlineBranch();
		}
		public override bool Equals(object obj)
		{
			MsgMessage other = obj as MsgMessage;
			if (other == null) return false;
			if (!Object.Equals(Typearg, other.Typearg)) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return HashCombiner.ValidateFloat(new object[] { Typearg });
		}

		public T ColumnName16<T>(Func<TFChunkManager, T> create, TShapeGeometry nodes) where T: MsgMessage
		{
			return create(Typearg.UnsetPrelight(nodes));
		}
	}

    internal abstract class ScopeProps: MsgMessage
	{
		internal TFChunkManager PageBlobValue;

		internal ScopeProps(TFChunkManager first, TFChunkManager second)
			: base(first)
		{
			PageBlobValue = second;
		}
		public override string ToString()
		{
			return GetType().Name + '{' + Typearg.ToString() + ", " + PageBlobValue.ToString() + '}';
		}
		internal override string TryParse()
		{
			return base.TryParse() + ' ' + PageBlobValue.OnInlineBranch();
		}
		public override bool Equals(object obj)
		{
			ScopeProps other = obj as ScopeProps;
			if (other == null) return false;
			if (other.GetType() != GetType()) return false;
			if (!Object.Equals(Typearg, other.Typearg)) return false;
			if (!Object.Equals(PageBlobValue, other.PageBlobValue)) return false;
			return true;
		}
        
		public override int GetHashCode()
		{
			return HashCombiner.ValidateFloat(new object[] { Typearg, PageBlobValue });
		}

		public T CreateWithName<T>(Func<TFChunkManager, TFChunkManager, T> create, TShapeGeometry nodes) where T: ScopeProps
		{
			return create(Typearg.UnsetPrelight(nodes), PageBlobValue.UnsetPrelight(nodes));
		}
	}

	internal class ConsoleSpinner : ParentSource
	{
        internal ConsoleSpinner(TFChunkManager first, TFChunkManager second, TFChunkManager third)
            : base(first, second, third)
        {
        }

		protected override double StoreElements(int nestingLevel, TDrawingRelativeRect context, Guid contextId)
		{
			return (this.Typearg.ReadUInt32(nestingLevel, context, contextId) * this.PageBlobValue.ReadUInt32(nestingLevel, context, contextId)) / this.TheAction.ReadUInt32(nestingLevel, context, contextId);
		}

		internal override string GetFdgRules()
		{
			return "*/";
		}
		public override Launchpad2 TestEditBlue(TShapeGeometry nodes)
		{
			return this.SaveList<ConsoleSpinner>((first, second, third) => new ConsoleSpinner(first, second, third), nodes);
		}
	}
	internal class BlockCaret : ParentSource
	{
        internal BlockCaret(TFChunkManager first, TFChunkManager second, TFChunkManager third)
            : base(first, second, third)
        {
        }

		protected override double StoreElements(int nestingLevel, TDrawingRelativeRect context, Guid contextId)
		{
			return this.Typearg.ReadUInt32(nestingLevel, context, contextId) + this.PageBlobValue.ReadUInt32(nestingLevel, context, contextId) - this.TheAction.ReadUInt32(nestingLevel, context, contextId);
		}

		internal override string GetFdgRules()
		{
			return "+-";
		}
		public override Launchpad2 TestEditBlue(TShapeGeometry nodes)
		{
			return this.SaveList<BlockCaret>((first, second, third) => new BlockCaret(first, second, third), nodes);
		}
	}

	internal class SecondClass : ParentSource
	{
        internal SecondClass(TFChunkManager first, TFChunkManager second, TFChunkManager third)
            : base(first, second, third)
        {
        }

		protected override double StoreElements(int nestingLevel, TDrawingRelativeRect context, Guid contextId)
		{
			return (this.Typearg.ReadUInt32(nestingLevel, context, contextId) + this.PageBlobValue.ReadUInt32(nestingLevel, context, contextId)) / this.TheAction.ReadUInt32(nestingLevel, context, contextId);
		}

		internal override string GetFdgRules()
		{
			return "+/";
		}
		public override Launchpad2 TestEditBlue(TShapeGeometry nodes)
		{
			return this.SaveList<SecondClass>((first, second, third) => new SecondClass(first, second, third), nodes);
		}
	}

	internal class OuterDest : ParentSource
	{
        internal OuterDest(TFChunkManager first, TFChunkManager second, TFChunkManager third)
            : base(first, second, third)
        {
        }

		protected override double StoreElements(int nestingLevel, TDrawingRelativeRect context, Guid contextId)
		{
			if (this.Typearg.ReadUInt32(nestingLevel, context, contextId) > 0) return this.PageBlobValue.ReadUInt32(nestingLevel, context, contextId);
			return this.TheAction.ReadUInt32(nestingLevel, context, contextId);
		}

		internal override string GetFdgRules()
		{
			return "?:";
		}
		public override Launchpad2 TestEditBlue(TShapeGeometry nodes)
		{
			return this.SaveList<OuterDest>((first, second, third) => new OuterDest(first, second, third), nodes);
		}
	}

	internal class QueueEntry : MsgMessage
	{
        internal QueueEntry(TFChunkManager argument)
            : base(argument)
        {
        }

		protected override double StoreElements(int nestingLevel, TDrawingRelativeRect context, Guid contextId)
		{
			return Math.Abs(this.Typearg.ReadUInt32(nestingLevel, context, contextId));
		}

		internal override string GetFdgRules()
		{
			return "abs";
		}
		public override Launchpad2 TestEditBlue(TShapeGeometry nodes)
		{
			return this.ColumnName16<QueueEntry>((argument) => new QueueEntry(argument), nodes);
		}
	}

	internal class GroupMatcher: ScopeProps
	{
        internal GroupMatcher(TFChunkManager first, TFChunkManager second)
            : base(first, second)
        {
        }

		protected override double StoreElements(int nestingLevel, TDrawingRelativeRect context, Guid contextId)
		{
			return OnSave(Math.Atan2(this.PageBlobValue.ReadUInt32(nestingLevel, context, contextId), this.Typearg.ReadUInt32(nestingLevel, context, contextId)));
		}

		internal override string GetFdgRules()
		{
			return "at2";
		}
		public override Launchpad2 TestEditBlue(TShapeGeometry nodes)
		{
			return this.CreateWithName<GroupMatcher>((first, second) => new GroupMatcher(first, second), nodes);
		}
	}

	internal class SanityCheck2: ParentSource
	{
        internal SanityCheck2(TFChunkManager first, TFChunkManager second, TFChunkManager third)
            : base(first, second, third)
        {
        }

		protected override double StoreElements(int nestingLevel, TDrawingRelativeRect context, Guid contextId)
		{
			return this.Typearg.ReadUInt32(nestingLevel, context, contextId) * Math.Cos(Math.Atan2(this.TheAction.ReadUInt32(nestingLevel, context, contextId), this.PageBlobValue.ReadUInt32(nestingLevel, context, contextId)));
		}

		internal override string GetFdgRules()
		{
			return "cat2";
		}
		public override Launchpad2 TestEditBlue(TShapeGeometry nodes)
		{
			return this.SaveList<SanityCheck2>((first, second, third) => new SanityCheck2(first, second, third), nodes);
		}
	}

	internal class AfterPipeline: ScopeProps
	{
        internal AfterPipeline(TFChunkManager first, TFChunkManager second)
            : base(first, second)
        {
        }

		protected override double StoreElements(int nestingLevel, TDrawingRelativeRect context, Guid contextId)
		{
			return this.Typearg.ReadUInt32(nestingLevel, context, contextId) * Math.Cos(TraceTransfer(this.PageBlobValue.ReadUInt32(nestingLevel, context, contextId)));
		}

		internal override string GetFdgRules()
		{
			return "cos";
		}
		public override Launchpad2 TestEditBlue(TShapeGeometry nodes)
		{
			return this.CreateWithName<AfterPipeline>((first, second) => new AfterPipeline(first, second), nodes);
		}
	}

	internal class FakeContext: ScopeProps
	{
        internal FakeContext(TFChunkManager first, TFChunkManager second)
        	: base(first, second)
        {
        }

		protected override double StoreElements(int nestingLevel, TDrawingRelativeRect context, Guid contextId)
		{
			return Math.Max(this.Typearg.ReadUInt32(nestingLevel, context, contextId), this.PageBlobValue.ReadUInt32(nestingLevel, context, contextId));
		}

		internal override string GetFdgRules()
		{
			return "max";
		}
		public override Launchpad2 TestEditBlue(TShapeGeometry nodes)
		{
			return this.CreateWithName<FakeContext>((first, second) => new FakeContext(first, second), nodes);
		}
	}
}
