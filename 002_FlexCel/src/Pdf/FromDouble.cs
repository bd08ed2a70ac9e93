/*
 * Gathers the structure of one sheet under the element id CommitByte. When FavoriteSites is
 * positive, an Account holds a table of rows and cells. FoldData holds id ranges of other
 * elements, such as those added by Contact.FindRoot. AsyncNewArray writes the table and row
 * elements first, then the sheet element. The sheet element's kids are the table ids followed by
 * every FoldData id, and its structure type comes from the sheet type.
 */
using System.Collections.Generic;
using FlexCel.Core;
using System.Collections;

namespace FlexCel.Pdf
{
	#region RowCollector
	internal class FromDouble
	{
		private readonly Account LocalMachine;
		public readonly int CommitByte;
		public List<ConversionType> FoldData = new List<ConversionType>();
		private readonly TSheetType OutIdx;

		internal FromDouble(int IsBound, int FavoriteSites, int AdminDistrict, int RouteLength, int Stylesheet, bool MoreOptions, TSheetType TheItems)
		{
			CommitByte = IsBound;
			OutIdx = TheItems;

			// Without rows, LocalMachine stays null. MatchAny dereferences it, so callers check
			// TargetElement first, as Contact.FindRoot does.
			if (FavoriteSites > 0) LocalMachine = new Account(FavoriteSites, AdminDistrict, RouteLength, Stylesheet, MoreOptions);
		}

		internal void HasInterfaces(ConversionType ConferenceName)
		{
			FoldData.Add(ConferenceName);
		}

		internal void AsyncNewArray(int NotNullTwo, IPdfTagger OAuthConsumers)
		{
			if (LocalMachine != null) LocalMachine.SetMaxSize(CommitByte, OAuthConsumers);
			OAuthConsumers.AddStructTag(CommitByte, NotNullTwo, HandleKeyPress(), EnumSamples(), null);
		}
		private string EnumSamples()
		{
			switch (OutIdx)
			{
				case TSheetType.Chart:
					return "Chartsheet";
				case TSheetType.Dialog:
					return "Dialogsheet";
				case TSheetType.Macro:
					return "Macrosheet";
				default:
					return "Worksheet";
			}
		}

		/// <summary>
		/// Yields table ids first, then each range in the order it was added. For example, tables
		/// starting at 20 with count 2 and FoldData [(40,3)] yield 20, 21, 40, 41, 42.
		/// </summary>
		private IEnumerable<int> HandleKeyPress()
		{
			if (LocalMachine != null)
			{
				for (int i = 0; i < LocalMachine.CurrentText; i++)
				{
					yield return checked(LocalMachine.Immediatev2 + i);
				}
			}

			for (int i = 0; i < FoldData.Count; i++)
			{
				for (int k = 0; k < FoldData[i].AnalyzedField; k++)
					yield return checked(FoldData[i].StorageKey + k);
			}
		}

		internal int MatchAny()
		{
			return LocalMachine.QueueNotFound;
		}

		internal void GetDbProvider(int TokenGenerator, int AutoPostBack, int Member1)
		{
			// Runs with no cells are not recorded.
			if (Member1 == 0 || LocalMachine == null) return;
			LocalMachine.DestroyIcon(TokenGenerator, AutoPostBack, Member1);
		}
		public bool TargetElement
		{
			get
			{
				return LocalMachine != null;
			}
		}
	}
    #endregion RowCollector

	#region Account
	/// <summary>
	/// Lays out table, row and cell ids. Tables start at Immediatev2 (CurrentText of them), rows
	/// start at QueueNotFound, and EnvPrefix holds one list of cell ranges per row. Field0 is the
	/// row count per table: 8000 when the flag is set, otherwise int.MaxValue.
	/// </summary>
	internal class Account
	{
		public readonly int Immediatev2;
		public readonly int CurrentText;
		public readonly int QueueNotFound;
		private readonly List<ConversionType>[] EnvPrefix;
		public readonly int Field0;

		public Account(int PrivateData, int Original, int IntoKeyword, int SpaWaxing, bool IsByRef)
		{
			Immediatev2 = PrivateData;
			CurrentText = Original;
			QueueNotFound = IntoKeyword;
			EnvPrefix = new List<ConversionType>[SpaWaxing];
			Field0 = TestMethod1(IsByRef);
		}

		internal void SetMaxSize(int ShowToDoList, IPdfTagger AccessTokenUrl)
		{
			int maxBlock = GetAllServers();

			for (int j = 0; j < maxBlock; j++)
			{
				checked
				{
					// Row j's parent is table j / Field0. For example, with 8000 rows per table,
					// row 8000 goes to the second table.
					AccessTokenUrl.AddStructTag(QueueNotFound + j, Immediatev2 + j / Field0, CastTest(j), "TR", null);
				}
			}

			for (int y = 0; y < CurrentText; y++)
			{
				AccessTokenUrl.AddStructTag(checked(Immediatev2 + y), ShowToDoList, GetUsername(maxBlock, y), "Table", null);
			}

		}

		private int GetAllServers()
		{
			return EnvPrefix.Length;
		}

		/// <summary>
		/// A row that received no cells yields no kids.
		/// </summary>
		private IEnumerable<int> CastTest(int PeopleList)
		{
			List<ConversionType> rir = EnvPrefix[PeopleList];
			if (rir == null) yield break;

			foreach (ConversionType rng in rir)
				for (int i = 0; i < rng.AnalyzedField; i++)
				{
					yield return checked(rng.StorageKey + i);
				}
		}

		private IEnumerable<int> GetUsername(int IsInfoEnabled, int ConferenceCode)
		{
			// Table y gets rows y*Field0 up to, but not including, the smaller of (y+1)*Field0 and
			// the row count. For example, 20000 rows give table 2 rows 16000 to 19999. With Field0
			// = int.MaxValue, table 1 or later overflows the checked product and throws.
			int maxRow = checked((ConferenceCode +1 ) * Field0);
			if (maxRow > IsInfoEnabled) maxRow = IsInfoEnabled;

			for (int i = ConferenceCode * Field0; i < maxRow; i++)
			{
				yield return checked(QueueNotFound + i);
			}
		}

		internal void DestroyIcon(int OAuthVersion, int JobHasFired, int OriginalXri)
		{
			// JobHasFired is a 1-based row number.
			if (EnvPrefix[JobHasFired - 1] == null) EnvPrefix[JobHasFired - 1] = new List<ConversionType>();

			EnvPrefix[JobHasFired - 1].Add(new ConversionType(OAuthVersion, OriginalXri));
		}

		internal static int TestMethod1(bool OtherSub)
		{
			if (OtherSub) return 8000;
			return int.MaxValue;
		}
	}
	#endregion
}
