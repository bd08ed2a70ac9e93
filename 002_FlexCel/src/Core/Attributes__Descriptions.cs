/*
 * Declares three attributes with no behavior; KubernetesSpec alone takes an argument, keeping the
 * string in a private field none of its members read.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class Performer: Attribute
	{
		public Performer() : base ()
		{
		}
	}

	internal sealed class KubernetesSpec : Attribute
	{
		readonly string NoNamespace;

		public KubernetesSpec(string readOnlyDescription) : base()
		{
			this.NoNamespace = readOnlyDescription;
		}

	}

	internal sealed class TypeCast : Attribute
	{
		public TypeCast(): base ()
		{
		}
	}
}
