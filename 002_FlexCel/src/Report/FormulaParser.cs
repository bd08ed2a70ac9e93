using System;
using System.Collections.Generic;
using FlexCel.Core;

using System.Data;

namespace FlexCel.Report
{
#if (!COMMUNITY)
	#region Configuration

	//For cache.
	internal class ClassCast
	{
		private VirtualDataTable vdd;
		private string config;
		private bool ownsTheVDD;
		private bool ownsTheNextLevel;
		
		private BsonBinaryData binaryData;

		internal ClassCast(
			string tableName, VirtualDataTable vdd,
			string filter, string sort, string distinctSort, bool ownsVdd, bool ownsNextLevel, BsonBinaryData binaryData)
		{
			bool ownsTheMasterVDD;
			ApplyConfig(ref vdd, filter, ref ownsVdd, tableName, out ownsTheMasterVDD);
			this.vdd = vdd;
			this.config = ownsTheMasterVDD	? distinctSort : sort;
			this.ownsTheVDD = ownsVdd;
			this.ownsTheNextLevel = ownsNextLevel;
			this.binaryData = binaryData;
		}

	    internal FlexCel.Core.OpCodeNames Normal(FileActions band, BundleConfig firstConfig, BundleConfig secondConfig)
		{
			VirtualDataTable table = ColumnString(band, Weather, vdd);
            return new FlexCel.Core.OpCodeNames(table.TableName, table, firstConfig, secondConfig, band, config, binaryData);
		}

        internal static VirtualDataTable ColumnString(FileActions band, string tableName, VirtualDataTable defaultTable)
		{
			for (FileActions current = band; current != null; current = current.ABoolean)
				if (current.CallMethod != null)
				{
					VirtualDataTable result = current.CallMethod.GetValue1(tableName, defaultTable);
					if (result != null) return result;
				}
			

			return defaultTable;
		}

		internal string AccessTokenUrl
		{
			get { return config; }
		}

		public string Weather 
		{
			get {return vdd.TableName;}
		}

		public VirtualDataTable InterestedIn
		{
			get {return vdd;}
			set {vdd = value;}
		}

		//Format: vddname [(config)]
		//Config: Distinct(colname1[,colname2...]) or a filter expression.
		private static void ApplyConfig(ref VirtualDataTable InputVDD, string configText, ref bool ownsVdd, string tableName, out bool isDistinct)
		{
			isDistinct = false;
			if (configText != null) configText = configText.Trim();

            if (string.IsNullOrEmpty(configText))
			{
				if (InputVDD.TableName != tableName)
				{
                    VirtualDataTable renamed = InputVDD.FilterData(tableName, null);
                    if (InputVDD != null && ownsVdd) InputVDD.Dispose();
                    InputVDD = renamed;
                    ownsVdd = true;
				}
			    return;
			}
					
			int parenPos= configText.IndexOf(ReportTag.StrOpenParen);
			if (parenPos > 2 && string.Equals(configText.Substring(0, parenPos).Trim(), ReportTag.ConfigTag(ConfigTagEnum.Distinct), StringComparison.OrdinalIgnoreCase))
			{
				if (configText[configText.Length - 1] != ReportTag.StrCloseParen) 
					FlxMessages.ThrowException(FlxErr.ErrInvalidFilterParen, configText);

                VirtualDataTable distinct = InputVDD.GetDistinct(
					tableName, GetDistinctColumns(InputVDD, configText.Substring(parenPos+1, configText.Length-parenPos-2)));
                if (InputVDD != null && ownsVdd) InputVDD.Dispose();
                InputVDD = distinct;
                ownsVdd = true;
				isDistinct = true;
				return;
			}

            VirtualDataTable filtered = InputVDD.FilterData(tableName, configText);
            if (InputVDD != null && ownsVdd) InputVDD.Dispose();
            InputVDD = filtered;
            ownsVdd = true;
		}

		private static int[] GetDistinctColumns(VirtualDataTable table, string columns)
		{
			if (columns.Trim().Length == 0) FlxMessages.ThrowException(FlxErr.ErrInvalidDistinctParams);
			int pos = 0;
			int delimCount = 0;
			do
			{
				pos = columns.IndexOf(ReportTag.ParamDelim, pos);
				if (pos <= 0) break;
				delimCount++;
				pos++;
			} while (true);

			pos = 0;
			int startPos = 0;
			int[] result = new int[delimCount + 1] ;
			for (int i = 0; i < delimCount; i++)
			{
				pos = columns.IndexOf(ReportTag.ParamDelim, startPos);
				result[i] = table.GetColumn(columns.Substring(startPos, pos - startPos).Trim());
				if (result[i] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columns.Substring(startPos, pos - startPos).Trim(), table.TableName);
				if (i < delimCount) startPos = pos + 1;
			}
			result[delimCount] = table.GetColumn(columns.Substring(startPos).Trim());
			if (result[delimCount] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columns.Substring(startPos).Trim(), table.TableName);

			return result;
		}

		public void WhenLoop()
		{
            if (vdd != null && ownsTheVDD) vdd.Dispose();
			vdd = null;
		}
		public bool Int32Null
		{
			get {return ownsTheNextLevel;}
			
		}
		public bool HashBitLength
		{
			get {return ownsTheVDD;}
			
		}
	}

	internal class SystemMetadata: IDisposable
	{
		private bool manageTables;
        private Dictionary<string, ClassCast> cache;
		private BsonBinaryData binaryData;

		internal Dictionary<string, ClassCast>.ValueCollection AnIEnumerable
		{
			get
			{
				return cache.Values;
			}
		}
		
		internal SystemMetadata(bool accuracy,BsonBinaryData binaryData)
		{
			manageTables = accuracy;
			cache = new Dictionary<string, ClassCast>(StringComparer.OrdinalIgnoreCase);
			this.binaryData = binaryData;
		}

		internal void SwitchMode7()
		{
			if (manageTables)
			{
				foreach (ClassCast v in cache.Values) v.WhenLoop();
			}
			cache.Clear();
		}
		
		internal void ScalePoint()
		{
			if (!manageTables) return;
            List<string> keys = new List<string>(cache.Keys);
			foreach (string s in keys) CheckCounts(s, true);
		}

        private void Release(string name)
		{
			CheckCounts(name, false);
		}

        private void CheckCounts(string name, bool onlyNextLevel)
		{
			if (!manageTables) return;

			ClassCast entry = this[name];
			if (entry != null && (entry.Int32Null || (!onlyNextLevel && entry.HashBitLength)))
			{
				entry.WhenLoop();
				cache.Remove(name);
			}
		}

        internal void AppendToLog(string name, DataTable table, bool ownsTable)
		{
            Release(name);
            cache[name] = new ClassCast(name, new StringSegment(name, null, table, ownsTable), "", "", "", true, ownsTable, binaryData);
		}

        internal void DependencyFor(string name, DataView view, bool ownsTable)
		{
			Release(name);
            cache[name] = new ClassCast(name, new StringSegment(name, null, view.Table, ownsTable), view.RowFilter, view.Sort, "", true, ownsTable, binaryData);			
		}

        internal void AfterStart(string name, ClassCast entry)
		{
            Release(name);
            cache[name] = entry;
		}

        internal void ParseStub(string name, VirtualDataTable table, bool ownsTable)
		{
            Release(name);
            cache[name] = new ClassCast(name, table, "", "", "", ownsTable, ownsTable, binaryData);			
		}

        //Returns the cached entry for the given name, or null if it doesn't exist.
        internal ClassCast this[string name]
		{
			get
			{
				ClassCast entry = null;
                if (cache.TryGetValue(name, out entry)) return entry;
				return null;
			}
		}

		internal int IsFinal 
		{
			get
			{
				return cache.Count;
			}
		}

        #region IDisposable Members

        public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!manageTables) return;
				foreach (ClassCast v in cache.Values) v.WhenLoop();
			}
		}
		#endregion
	}
	#endregion //Configuration

	internal static class SYMTYPE
	{
		internal static CanvasPad TestColumns(TXlsCellRange range1, TXlsCellRange range2)
		{
			//Same range
			if (range1.Left == range2.Left &&
				range1.Top == range2.Top &&
				range1.Right == range2.Right &&
				range1.Bottom == range2.Bottom)
				return CanvasPad.ESCAPE;

			//The ranges don't intersect
			if (range1.Right < range2.Left || range1.Left > range2.Right ||
				range1.Bottom < range2.Top || range1.Top > range2.Bottom)
				return CanvasPad.CryptoPassword;

			//range1 contains range2
			if (range1.Left <= range2.Left &&
				range1.Top <= range2.Top &&
				range1.Right >= range2.Right &&
				range1.Bottom >= range2.Bottom)
				return CanvasPad.UnknownBang;

			//range2 contains range1
			if (range2.Left <= range1.Left &&
				range2.Top <= range1.Top &&
				range2.Right >= range1.Right &&
				range2.Bottom >= range1.Bottom)
				return CanvasPad.Tooltip;

			//Partial intersection
			return CanvasPad.CanBeReused;
		}
	}
#endif //Community
}
