/*
 * Holds an ordinal, a name and a ConstSpec source type, and maps that type to a structure role
 * name. AgentVar gives Chart, and every other value, listed or not, gives Figure.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class MongoServer
	{
		public readonly int ReceiverMock;
		public readonly string MinBackoff;
		public readonly ConstSpec TableCalendars;
		public string SpaSwedish
		{
			get
			{
				// Computed from TableCalendars on each read.
				return NullableValue(TableCalendars);
			}
		}
		public MongoServer(int ordinal, string name, ConstSpec sourceType)
		{
			this.ReceiverMock = ordinal;
			this.MinBackoff = name;
			this.TableCalendars = sourceType;
		}

		public static string NullableValue(ConstSpec tSourceType)
		{
			switch (tSourceType)
			{
				case ConstSpec.AgentVar:
					return "Chart";
				// ReSharper disable RedundantCaseLabel
				case ConstSpec.FirstLineStart:
				case ConstSpec.Adorner:
				case ConstSpec.HttpPipe:
				case ConstSpec.TypeCount:
				case ConstSpec.BodyRole:
				default:
					return "Figure";
				// ReSharper restore RedundantCaseLabel
			}
		}

	}
}
