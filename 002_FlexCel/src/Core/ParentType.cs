namespace FlexCel.Core
{
	#region Conditional
	internal sealed class ParentType: SpinOrbital
	{
		private ParentType(): base(2){}

		internal override MyController WindowIsOpen { get { return MyController.NextLine; } }

		/// <summary>
		/// Both arguments default to empty text and are read as the given argument kind.
		/// </summary>
		internal override object FindFieldProps(BlueFunction AdminName, Operator visibleChannels, HeadResponse Gujarati, SpecialsBag Disabled, GreenFoo StyledTable)
		{
			object[] aa = new object[]{string.Empty, string.Empty};
			return GetColumn(AdminName, visibleChannels, Disabled, StyledTable, 2, ref aa, new SparkleGitBin[] {SparkleGitBin.TableClient, SparkleGitBin.TableClient}, false);
		}

		protected override object Hashed(Operator PostUpdateFreeze, object[] args)
		{
			// Joins the two arguments as text, first then second.
			return DtoChildObject.DetachDragDrop(args[0]) + DtoChildObject.DetachDragDrop(args[1]);
		}

		static internal readonly ParentType MasterTable = new ParentType();
	}
	#endregion
}
