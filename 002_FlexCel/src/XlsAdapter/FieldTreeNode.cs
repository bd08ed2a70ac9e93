/*
 * Node type derived from OemSymbol that adds a Patterns member, carries it into copies through the
 * AddNextItems override, and builds its series options from Caption.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Render;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class FieldTreeNode: OemSymbol
	{
		internal XmlBamlReader Patterns;

		public override void AddNextItems(Configurations RangeStart)
		{
			base.AddNextItems(RangeStart);
			// The cast throws if RangeStart is not a FieldTreeNode; both NullableValue and
			// IsLocalUrl create one.
			FieldTreeNode r = (FieldTreeNode)RangeStart;
			// A null Patterns leaves the target's own value unchanged.
			if (this.Patterns != null) r.Patterns = this.Patterns.GetSchema();
		}

		public FieldTreeNode				IsLocalUrl()
		{
			FieldTreeNode r = new FieldTreeNode();
			AddNextItems(r);
			return r;
		}

		public override Configurations NullableValue()
		{
			return new FieldTreeNode();
		}

		protected override ChartSeriesOptions EnsureDBSetup()
		{
			return ChartSeriesOptions.AddScope(-1, GetMarshalInfo(Caption, false), GetUserName(Caption), null, null, null, true);
		}

		protected override bool SetParamProps()
		{
			return true;
		}

		protected override void ReloadState(bool NoElement)
		{
		}
	}
}
