/*
 * Abstract base for records that sit on top of CInt32Id. It adds two abstract members and virtual
 * hooks that do nothing or return a default. LengthWorks adds two to the base length.
 * VolatileRead, IsPrivate and GetCartById all default to ChannelGetter, so a subclass can override
 * each one separately.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class LocalSym: CInt32Id
	{
		internal LocalSym()
			: base()
		{
		}

		/// <summary>
		/// The byte array is not read here.
		/// </summary>
		internal LocalSym(byte[] ToFormat)
        {
        }

		#region Abstract Methods
		internal abstract double JobContinue(out TCellType IsLastPage, out TFlxFormulaErrorValue OnFound);
		internal abstract void ForKey(Repeat PathResolver, int OptionType, Placemark SelectColumns, ConsoleTable LastExpr);
        #endregion

		
		
        /// <summary>
        /// A subclass that produces no value keeps this default of null.
        /// </summary>
        [return:Alias("TCellValue")]
        internal virtual object TestSetMaxSize(MockSocket Int64Property, ref ResourceLoader CurrentVal)
        {
            return null;
        }

		internal override int LengthWorks()
		{
			return base.LengthWorks() + 2 ;
		}

		internal virtual void CreateChildEnv(MongoUtils IsWarning, CV_PMFR32_NVMA County, int Subdomain, int PageCount, int IgnoredIfNull, int FavoriteSites)
		{
		}


		internal virtual void Negation(MongoUtils ExpandedIcon, int Calendarname, CV_PMFR32_NVMA IsAtSafePoint)
		{
		}

		internal virtual void AddOptional(MongoUtils RouteType, int IsCovariant, int IListProperty, CV_PMFR32_NVMA DesiredWidth)
		{
		}


		internal virtual int VolatileRead()
		{
			return ChannelGetter();
		}

		internal virtual int IsPrivate()
		{
			return ChannelGetter();
		}

		internal virtual int GetCartById()
		{
			return ChannelGetter();
		}

		internal void BindSetMember(WhereChildA DeclaredKeys)
		{
			
		}
	}
}
