using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ReplayAdal: TXlsRecord
	{
		internal bool CenterBefore;

		internal ReplayAdal(int id, byte[] data, TContinueRecord enumClass):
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


		/// <summary>
		/// RowOutlineLevel under the name the cell list (which sets it to the deepest row level) and
		/// the xlsx sheet writer (which writes it less one as outlineLevelRow) use.
		/// </summary>
		internal int b1ae75feaf87b413b8fdea3d5693bc260
		{
			get { return RowOutlineLevel; }
			set { RowOutlineLevel = value; }
		}

		/// <summary>
		/// ColOutlineLevel under the name the column list and the xlsx sheet writer (outlineLevelCol)
		/// use.
		/// </summary>
		internal int ka0a671d0ea424553b8acc0cd2c3371d4
		{
			get { return ColOutlineLevel; }
			set { ColOutlineLevel = value; }
		}
	}
}
