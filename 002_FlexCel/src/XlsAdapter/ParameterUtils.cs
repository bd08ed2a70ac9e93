/*
 * Keeps SelectedIndex at offset 0 and option bits at offset 4 of AllowedSchemes, with the shape
 * type in the upper bits of CamelCase. Creation and copying register the instance with
 * ActionQueue.ScopeOption and with FFunction. EndDocument removes the FFunction link and passes
 * the instance or its SelectedIndex to whichever of the Graph, Inherited, ScopeOption and IfRange
 * helpers are present. TestGUID changes the type and flags only while the base write runs.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region ParameterUtils
	internal class ParameterUtils : OverridesFor
	{
		#region Constructors
		
		internal ParameterUtils(FlexCel.Core.TypedValue attr, MvxStorePage data, SimpleAssign comm, WindowSettings ttl):
			base(attr, data, comm, ttl)
		{
			TestQtz259Lw();
		}

		private void TestQtz259Lw()
		{
			if (ActionQueue.ScopeOption != null)
				ActionQueue.ScopeOption.TryReadNext(this);

			if (FFunction != null)
				((ListItemData)FFunction).TableName = this;
		}

		internal ParameterUtils(long Value) : base (null, null, null, null)
		{
			// Only four bytes, enough for SelectedIndex alone.
			AllowedSchemes = new byte[4];
			SelectedIndex = Value;
		}

		internal ParameterUtils(int instance, long Value, MvxStorePage data, SimpleAssign comm, WindowSettings ttl, bool isGroup, bool isChild, bool isPatriarch, bool haveShapeType, bool haveAnchor, bool isConnector):
			base(new FlexCel.Core.TypedValue(instance, 61450, 8), data, comm, ttl)
		{
			TestQtz259Lw();
			SelectedIndex = Value;
			// Options become bits: isGroup 1, isChild 2, isPatriarch 4, isConnector 256,
			// haveAnchor 512 and haveShapeType 2048. For example, a group with an anchor gives
			// 513.
			int opt = 0;
			if (isGroup) opt |= 1;
			if (isChild) opt |= 2;
			if (isPatriarch) opt |= 4;
			if (isConnector) opt |= 256;
			if (haveAnchor) opt |= 512;
			if (haveShapeType) opt |= 2048;
			FlexCel.Core.MetroImage.BeforeTest(AllowedSchemes, 4, opt);
			CheckLinked = 8;
		}

		#endregion

		#region Public Methods

		internal override void EndDocument()
		{
			base.EndDocument();
			if (ActionQueue.Graph != null) ActionQueue.Graph.IsWindow();
			if (ActionQueue.Inherited != null) ActionQueue.Inherited.HashStream(this);
			int len;
			if (ActionQueue.ScopeOption != null && ActionQueue.ScopeOption.LoadResponses(SelectedIndex, out len)) ActionQueue.ScopeOption.GetChildren(len);
			if (FFunction != null)
				((ListItemData)FFunction).TableName = null;
			if (ActionQueue.IfRange != null) ActionQueue.IfRange.SendFile(SelectedIndex);
		}

		protected override ParentSource TestUnsetArray(int first, int second, SimpleAssign comm, MvxStorePage data, OperatorCast context)
		{
			ParameterUtils Result = (ParameterUtils)base.TestUnsetArray(first, second, comm, data, context);
			Result.TestQtz259Lw();
			// The copy takes its SelectedIndex from ActionQueue.Graph instead of keeping the
			// source's value.
			Result.SelectedIndex = Result.ActionQueue.Graph.PrimitiveVoid();
			return Result;
		}
		#endregion

		#region Public Properties 

		internal long SelectedIndex
		{
			get { return FlexCel.Core.MetroImage.PutTimeout(AllowedSchemes, 0);}
			set {FlexCel.Core.MetroImage.BeforeTest(AllowedSchemes, 0, value);}
		}

		internal long DisableCaches
		{
			get { return FlexCel.Core.MetroImage.PutTimeout(AllowedSchemes, 4); }
			set { FlexCel.Core.MetroImage.BeforeTest(AllowedSchemes, 4, value); }
		}

		internal FlexCel.Core.TShapeType AskForTitle
		{
			get
			{
				// The setter keeps the low four bits of CamelCase, so shifting right by 4 yields
				// only the type.
				return (FlexCel.Core.TShapeType)(CamelCase >> 4);
			}
			set
			{
				CamelCase = (((((int)value)) << 4) | (CamelCase & 15));
			}
		}
		#endregion 

		#region Overrides

		internal override void TestGUID(PragmaCmd cmd, OutlineData outline, PersonError error)
		{
			int oldBuffX = CamelCase;
			long oldBuffP = DisableCaches;

			try
			{
				// Types numbered 1000 or more are written as another type during the base write.
				// RightArrow becomes 13 (208 >> 4), and Trapezoid2007 becomes 8 with bit 128 of
				// DisableCaches flipped. Any other type becomes 0.
				if (((int)AskForTitle) >= 1000)
				{
					switch (AskForTitle)
					{
						case FlexCel.Core.TShapeType.RightArrow:
							CamelCase = (CamelCase & 15) | 208;
							break;
						case TShapeType.Trapezoid2007:
							CamelCase = (CamelCase & 15) | 128;
							if ((DisableCaches & 128) == 0)
								DisableCaches |= 128;
							else
								DisableCaches &= ~128L;
							break;
						default:
							CamelCase &= 15;
							break;
					}

				}

				base.TestGUID(cmd, outline, error);
			}
			finally
			{
				// Restores the in-memory values even when the base write throws.
				CamelCase = oldBuffX;
				DisableCaches = oldBuffP;
			}
		}
		#endregion
	}

	#endregion
}
