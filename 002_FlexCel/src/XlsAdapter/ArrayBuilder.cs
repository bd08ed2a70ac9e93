/*
 * Implements IRowColSize by passing row, column, font and formula-text queries through to the
 * NewImageDialog given to the constructor. The two correction factors and the screen scaling are
 * kept in this object's own fields. Row and column indexes arrive 1-based and are lowered by one
 * before being passed on, so row 1 reaches the backing object as index 0.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ArrayBuilder: IRowColSize
	{	
		#region Variables
		[Borrower()]
		private readonly NewImageDialog ActionResolver;
		private double StartButton;
		private double LoadQueue;
		private int BitNotRole;
		#endregion

		/// <summary>
		/// Argument order differs from the property order: BlogDate becomes HeightCorrection,
		/// DatabaseReset becomes WidthCorrection and PropertyFunc becomes ScreenScaling.
		/// </summary>
		public ArrayBuilder(double BlogDate, double DatabaseReset, int PropertyFunc, NewImageDialog ExpectedUser)
		{	
			StartButton = BlogDate;
			LoadQueue = DatabaseReset;
			BitNotRole = PropertyFunc;
			ActionResolver = ExpectedUser;
		}

		#region IRowColSize Members

		public int DefaultColWidth
		{
			get
			{
				return ActionResolver.LoadedTriggers.IsBinary;
			}
			set
			{
				ActionResolver.LoadedTriggers.IsBinary = value;
			}
		}

		public int ReadMore
		{
			get
			{
				return ActionResolver.IsDouble;
			}
			set
			{
				ActionResolver.IsDouble = value;
			}
		}

		public int DefaultRowHeightVisual(bool ExternToken)
		{
		    return ActionResolver.AtomPlus(ExternToken);
		}

		public bool IsEmptyRow(int AgeSpecified)
		{
			// A row is empty when the backing lookup reports false for it; asking about row 5
			// checks index 4.
			return !ActionResolver.AmbiguousMatch.StaticProperty(AgeSpecified - 1);
		}

		public int GetRowHeight(int AllTasks, bool NoDefaultValue)
		{
			return ActionResolver.PostAsForm(AllTasks - 1, NoDefaultValue);
		}
		
		public int GetColWidth(int RatingSignals, bool RequestOptions)
		{
			return ActionResolver.TryDeleteTopic(RatingSignals - 1, RequestOptions);
		}

		public bool ShowFormulaText
		{
			get
			{
				// The getter answers false when there is no first entry or it has no PageSize, but
				// the setter has no such check and needs both to exist.
				if (ActionResolver.HttpClient == null || ActionResolver.HttpClient[0].PageSize == null) return false;
				return ActionResolver.HttpClient[0].PageSize.BuiltinTypes;
			}
			set
			{
				ActionResolver.HttpClient[0].PageSize.BuiltinTypes = value;
			}
		}

		
		public TFlxFont GetDefaultFont
		{
		  get
		  {
			  // The first entry's PendingInvite is used as the format index whose font is looked
			  // up.
			  int XF = ActionResolver.Capacity.HasConstraints[0].PendingInvite;
			  return ActionResolver.Capacity.ExplicitThis.GetFont(XF);
			}
		}
		
		#endregion
	
		public double WidthCorrection 
		{
			get 
			{
				return LoadQueue;
			}
			set
			{
				LoadQueue = value;
			}
		}

		public double HeightCorrection
		{
			get 
			{
				return StartButton;
			}
			set
			{
				StartButton = value;
			}
		}

		public int ScreenScaling 
		{
			get
			{
				return BitNotRole;
			}
			set
			{
				BitNotRole = value;
			}
		}

		public TCachedFontWidth GetCachedFont0()
		{
			return ActionResolver.Capacity.RootStatement;
		}
		
		public void SetCachedFont0(TCachedFontWidth FontColor)
		{
			ActionResolver.Capacity.RootStatement = FontColor;
		}
	}
}
