using System;
using System.Collections.Generic;
using System.Drawing;
using FlexCel.XlsAdapter;
using FlexCel.Core;



namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Stores the palette of a file. Index is between 0 and 55. (56 colors are defined).
	/// </summary>
	#region Tables

	/// <exclude/>
	#if (!COMPACTXLS)
	[Serializable()]
	#endif
	internal class JobKey : ComboBoxWidget
	{
		private static readonly long[] TypeInfos = new long[] {
			0x00000000000000,
			0x00000000FFFFFF,
			0x000000000000FF,
			0x0000000000FF00,
			0x00000000FF0000,
			0x0000000000FFFF,
			0x00000000FF00FF,
			0x00000000FFFF00,
			0x00000000000080,
			0x00000000008000,
			0x00000000800000,
			0x00000000008080,
			0x00000000800080,
			0x00000000808000,
			0x00000000C0C0C0,
			0x00000000808080,
			0x00000000FF9999,
			0x00000000663399,
			0x00000000CCFFFF,
			0x00000000FFFFCC,
			0x00000000660066,
			0x000000008080FF,
			0x00000000CC6600,
			0x00000000FFCCCC,
			0x00000000800000,
			0x00000000FF00FF,
			0x0000000000FFFF,
			0x00000000FFFF00,
			0x00000000800080,
			0x00000000000080,
			0x00000000808000,
			0x00000000FF0000,
			0x00000000FFCC00,
			0x00000000FFFFCC,
			0x00000000CCFFCC,
			0x0000000099FFFF,
			0x00000000FFCC99,
			0x00000000CC99FF,
			0x00000000FF99CC,
			0x0000000099CCFF,
			0x00000000FF6633,
			0x00000000CCCC33,
			0x0000000000CC99,
			0x0000000000CCFF,
			0x000000000099FF,
			0x000000000066FF,
			0x00000000996666,
			0x00000000969696,
			0x00000000663300,
			0x00000000669933,
			0x00000000003300,
			0x00000000003333,
			0x00000000003399,
			0x00000000663399,
			0x00000000993333,
			0x00000000333333
		};
		internal static readonly JobKey Dockable = VisitOtherType();

		/// <summary>
		/// Creates a new palette.
		/// </summary>
		/// <exclude/>
		internal JobKey(int LogPath, byte[] ReadOutEvents, OptionValue SettingName): base(LogPath, ReadOutEvents, SettingName)
		{
			#region Init
			unchecked
			{
				if (ConsumerId.Length < 226 || RenderZoomIn(0) < 56)
				{
					byte[] ResultArray = new byte[226];
					VerifyFormat(0, 56);

					Array.Copy(ConsumerId, 0, ResultArray, 0, ConsumerId.Length);
					Array.Copy(JobKey.Dockable.ConsumerId, ConsumerId.Length, ResultArray, ConsumerId.Length, ResultArray.Length - ConsumerId.Length);										
					ConsumerId = ResultArray;
				}
				#endregion

				AllOperations = new Dictionary<int, string>();

				LastBottom = new TLabColor[IncludeDeleted];
				PreviewWidth = new TUIColor[IncludeDeleted];

				for (int i = 0; i < IncludeDeleted; i++)
				{
					TUIColor c = TUIColor.ToMont((int)0xFF000000U | TUIColor.WriteOpCode(ResolveUrl(i)));
					
					LastBottom[i] = (TLabColor)c;
					PreviewWidth[i] = c;
					

					AllOperations[c.ToArgb()] = string.Empty;					
				}
			}
		}

		readonly Dictionary<int, string> AllOperations;
		readonly TUIColor[] PreviewWidth;
		readonly TLabColor[] LastBottom;
		public int IsSelected;
		
		internal static JobKey VisitOtherType()
		{
			byte[] ConsumerId = new byte[226];			
			FlexCel.Core.LittleEndian.SetUInt16(ConsumerId, 0, IncludeDeleted);
			for (int i = 0; i < IncludeDeleted; i++)
			{
				FlexCel.Core.LittleEndian.SetUInt32(ConsumerId, 2 + i * 4, TypeInfos[i]);
			}
			return new JobKey(146, ConsumerId, null);
		}

		internal long ResolveUrl(int AsBsonArray)
		{
			if (AsBsonArray >= IncludeDeleted || AsBsonArray < 0) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, AsBsonArray, "Palette Color Index", 0, IncludeDeleted - 1);		

			return SetTextLength(2 + AsBsonArray * 4);
		}

		public void CanConstruct(int Expando, TUIColor DotToken)
		{
			long c = TUIColor.WriteOpCode(DotToken.ToArgb());

			if (Expando >= IncludeDeleted || Expando < 0) XlsMessages.ThrowException(XlsErr.ErrTooManyEntries, Expando, IncludeDeleted - 1);			

			ResetDbType(2 + Expando * 4, c);

			int oldArgb = PreviewWidth[Expando].ToArgb();
			PreviewWidth[Expando] = DotToken;

			LastBottom[Expando] = (TLabColor)DotToken;

			bool stillUsed = false;
			for (int i = 0; i < PreviewWidth.Length; i++)
				if (PreviewWidth[i].ToArgb() == oldArgb) stillUsed = true;
			if (!stillUsed) AllOperations.Remove(oldArgb);

			AllOperations[PreviewWidth[Expando].ToArgb()] = string.Empty;		

			if (this.IsSelected < int.MaxValue) { this.IsSelected++;}
			else{this.IsSelected = int.MinValue;}
		}		

		public TUIColor GetInterfaces(int MatchCase)
		{
			if (MatchCase >= IncludeDeleted || MatchCase < 0) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, MatchCase, "Palette Color Index", 0, IncludeDeleted - 1);			

			return PreviewWidth[MatchCase];
		}

		public TLabColor GetVenueAsync(int AdapterType)
		{
			if (AdapterType >= IncludeDeleted || AdapterType < 0) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, AdapterType, "Palette Color Index", 0, IncludeDeleted - 1);			

			return LastBottom[AdapterType];
		}

		/// <summary>
		/// Returns true if the color is contained in the palette.
		/// </summary>
		public bool OnUpdate(TUIColor AttemptedValue)
		{
			return AllOperations.ContainsKey(AttemptedValue.ToArgb());		
		}


		internal static int IncludeDeleted
		{
			get
			{
				return 56;
			}
		}

		internal bool FromDocument()
		{
			for (int i = 0; i < IncludeDeleted; i++)
			{
				if (Dockable.ResolveUrl(i) != ResolveUrl(i)) return false;
			}
			return true;
		}
	}

	/// <exclude/>
	#if (!COMPACTXLS)
	[Serializable()]
	#endif
	internal class TcpType: ComboBoxWidget
	{
        internal TcpType(int IsSilhouette, byte[] CtorParams, OptionValue CssRule) :
            base(IsSilhouette, CtorParams, CssRule) { }
	}

	/// <exclude/>
	#if (!COMPACTXLS)
	[Serializable()]
	#endif
	internal class NamespaceInfo: ComboBoxWidget
	{
        internal NamespaceInfo(int SupportedTypes, byte[] Conferences, OptionValue Descrption) :
            base(SupportedTypes, Conferences, Descrption) { }
	}

	/// <exclude/>
	#if (!COMPACTXLS)
	[Serializable()]
	#endif
	internal class CustomLock : NamespaceInfo
	{
		internal CustomLock(int MergePolicy, byte[] IsBsonArray, OptionValue DebugModule)
			: base(MergePolicy, IsBsonArray, DebugModule)
		{ }

		internal int DelayStatus
		{
            get { return RenderZoomIn(0); }
            set { VerifyFormat(0, value); }
		}

		internal int BookingPlace
		{
            get { return RenderZoomIn(2); }
            set { VerifyFormat(2, value); }
		}

		internal int InitialCatalog
		{
            get { return RenderZoomIn(4); }
            set { VerifyFormat(4, value); }
		}

		internal int FirstExtent
		{
            get { return RenderZoomIn(6); }
            set { VerifyFormat(6, value); }
		}


	}

	/// <exclude/>
	#if (!COMPACTXLS)
	[Serializable()]
	#endif
	internal class LeafLong : NamespaceInfo
	{
        internal LeafLong(int ValueProvider, byte[] JsonResponses, OptionValue IsCharSetAuto) :
            base(ValueProvider, JsonResponses, IsCharSetAuto) { }
	}

	/// <exclude/>
	#if (!COMPACTXLS)
	[Serializable()]
	#endif
	internal class HsvColor : NamespaceInfo
	{
        internal HsvColor(int EqualValidator, byte[] JoinExpression, OptionValue FavoriteTeams) :
            base(EqualValidator, JoinExpression, FavoriteTeams) { }
	}

	/// <exclude/>
	#if (!COMPACTXLS)
	[Serializable()]
	#endif
	internal class MemberMapping : NamespaceInfo
	{
        internal MemberMapping(int SqlServer, byte[] TheCookie, OptionValue UseRegex) :
            base(SqlServer, TheCookie, UseRegex) { }
	}

	/// <exclude/>
	#if (!COMPACTXLS)
	[Serializable()]
	#endif
	internal class HttpService : NamespaceInfo
	{
        internal HttpService(int ControllerType, byte[] AThing, OptionValue BearerToken) :
            base(ControllerType, AThing, BearerToken) { }
	}
	#endregion
}
