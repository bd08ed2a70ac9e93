using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ReplayAdal: LinearBase
	{
		internal bool CenterBefore;

		internal ReplayAdal(int id, byte[] data, EnumClass enumClass):
			base(id, data, enumClass)
		{
			CenterBefore = false;
		}

		internal ReplayAdal():
			this(128, new byte[8], null)
		{
			CenterBefore = true;
		}

	
		/// <summary>
		/// Setting stores 17 + (level + 1) * 12 as the gutter size, e.g. level 2 gives 53. Levels
		/// of 8 or more are capped at 8 and a 113 gutter; zero or less clears both values.
		/// </summary>
		internal int RowOutlineLevel
		{
			get
			{
				return GenericEnum(4);
			}
			set
			{
				if (value <= 0)
				{
					 IsTable(0, 0);
					 IsTable(4, 0);
				}
				else if (value < 8)
				{
					 IsTable(0, 17 + (1 + value) * 12);
					 IsTable(4, 1 + value);
				}
				else
				{
					 IsTable(0, 17 + 8 * 12);
					 IsTable(4, 8);
				}
			}
		}

		internal int ColOutlineLevel
		{
			get
			{
				return GenericEnum(6);
			}
			set
			{
				if (value <= 0)
				{
					 IsTable(2, 0);
					 IsTable(6, 0);
				}
				else if (value < 8)
				{
					 IsTable(2, 17 + (1 + value) * 12);
					 IsTable(6, 1 + value);
				}
				else
				{
					 IsTable(2, 17 + 8 * 12);
					 IsTable(6, 8);
				}
			}
		}

	}
}
