/*
 * Table wrapper that forwards the locale, columns and relations to the ItemsControl table. It
 * carries three extra values, Services, MimeTypes and ProjectContent, into every state it creates
 * by wrapping the inner state in a MyWrapper. FilterData and GetDistinct wrap the inner table's
 * result in a new LeafManaged with the same extra values, so the extra values are kept after
 * filtering or taking distinct rows.
 */
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class LeafManaged: VirtualDataTable
	{
		internal VirtualDataTable ItemsControl;
		internal int Services;
		internal int MimeTypes;
		internal object ProjectContent;

		public LeafManaged(string SameWindowsTheme, VirtualDataTable WindowsTheme, VirtualDataTable PrimaryToken, int MessageHub, int CommandModifier, object EnhancedRender) : base(SameWindowsTheme, WindowsTheme)
		{
			ItemsControl = PrimaryToken;
			Services = MessageHub;
			MimeTypes = CommandModifier;
			ProjectContent = EnhancedRender;
		}

        public override CultureInfo Locale
        {
            get
            {
                return ItemsControl.Locale;
            }
        }
        public override VirtualDataTableState CreateState(string Card, TMasterDetailLink[] MetaOff, TSplitLink Locked)
		{
			// The inner table creates the real state, and MyWrapper adds this table's three extra
			// values to it.
			return new MyWrapper(this, Services, MimeTypes, ProjectContent, ItemsControl.CreateState(Card, MetaOff, Locked));
		}

		public override int ColumnCount
		{
			get
			{
				return ItemsControl.ColumnCount;
			}
		}

		public override int GetColumn(string ClientVersion)
		{
			return ItemsControl.GetColumn(ClientVersion);
		}

		public override string GetColumnName(int I)
		{
			return ItemsControl.GetColumnName(I);
		}

		public override string GetColumnCaption(int I)
		{
			return ItemsControl.GetColumnCaption(I);
		}

		public override VirtualDataTable FilterData(string OrderedListItems, string ValueOffset)
		{
			// This wrapper is passed as the new table's parent, while the inner table does the
			// actual filtering.
			return new LeafManaged(OrderedListItems, this, ItemsControl.FilterData(OrderedListItems, ValueOffset), Services, MimeTypes, ProjectContent);
		}

		public override VirtualDataTable GetDistinct(string Content, int[] DisplayFormat6)
		{
			return new LeafManaged(Content, this, ItemsControl.GetDistinct(Content, DisplayFormat6), Services, MimeTypes, ProjectContent);
		}

		public override TRelation GetRelationWith(VirtualDataTable ClearDescription)
		{
			return ItemsControl.GetRelationWith(ClearDescription);
		}
	}
}
