/*
 * Models a pivot cache's "cacheSource" element. TPivotCacheSource writes its type, an optional
 * connection id, an optional worksheet source, an optional "consolidation" part and then
 * __nScreenMatch. RequestTrace reads and writes that consolidation part, keeping the "pages" XML
 * as a string along with a list of range sets. Row changes, copy steps and parameter updates go to
 * whichever of the two parts is set, and RequestTrace passes them on to each range set.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
namespace FlexCel.XlsAdapter
{
	#region SpecificGroupConsolidationUrl
		
	internal class TPivotCacheSource:FixtureData
	{
		private readonly string _sourceType;
		private readonly long _connectionId;
		internal TPivotWorksheetSource _config;
		internal RequestTrace _metaRequestClass;
		internal TKeptXmlElementList __nScreenMatch;


		//Constructors
		public TPivotCacheSource(string connectionName, long connectionId)
			: base(null)
		{
			_sourceType = connectionName;
			_connectionId = connectionId;
		}

		#region Methods

		internal override void TestVarType(TOpenXmlWriter x)
		{
			x.Test1747("cacheSource");
			x.LoadBindings("type", _sourceType);

			// A connection id of 0 or below is left out of the output.
			if (_connectionId > 0) x.PeekTriggers("connectionId", _connectionId, 0L);

			_config?.GetResultData(x);
			_metaRequestClass?.ImportedType(x);
			// Written after both known children.
			x.TestCNoId(__nScreenMatch);
			
			x.BothWays();
		}

		#region NonSharedInTable
		internal override void StartService(FlexCel.Core.TXlsCellRange range, int firstUserRow, int lastUserRow, TCopyContext copyContext)
		{
			_config?.IsSpacing(range, firstUserRow, lastUserRow, copyContext);
			_metaRequestClass?.SetBufferBlock(range, firstUserRow, lastUserRow, copyContext);
		}		
		#endregion

		#region InTable
		internal override void CombineFilters(FlexCel.Core.TXlsCellRange range, int firstUserRow, int lastUserRow, TCopyContext copyContext)
		{
			_config?.GetBitArray(range, firstUserRow, lastUserRow, copyContext);
			_metaRequestClass?.MakeConfig(range, firstUserRow, lastUserRow, copyContext);
		}
		#endregion

		internal override void CloseTarget(string parameterName, string expressionText)
		{
			_config?.VisitParameter(parameterName, expressionText);
			_metaRequestClass?.ColorCompare(parameterName, expressionText);
		}

		/// <summary>
		/// Only the worksheet source gets this call, so the consolidation range sets are not
		/// updated here.
		/// </summary>
		internal override void CleanUpName(int pageIndex, int visiblePageCount, TNameUsageMap variableContent)
		{
			_config?.TestQueryAll(pageIndex, visiblePageCount, variableContent);
		}
		#endregion
	}

	internal class RequestTrace
	{
		private string _nilProtocol;
		private readonly List<Type1Point1> _allowCallback;
		private bool _asFlags;

		///<summary>Initializes a new instance of the RequestTrace class.</summary>
		public RequestTrace()
		{
			_allowCallback = new List<Type1Point1>();
		}

		internal void ImportedType(TOpenXmlWriter x)
		{
			x.Test1747("consolidation");
			x.ClassStart("autoPage", _asFlags);
			// The stored pages string goes back to the writer as read; when it is null or empty,
			// nothing is written.
			if (!string.IsNullOrEmpty(_nilProtocol)) x.ParseString(_nilProtocol);

			// With no range sets, the rangeSets element and its count attribute are left out
			// entirely.
			if (_allowCallback.Count > 0)
			{
				x.Test1747("rangeSets");
				x.WhatIWantToDo("count", _allowCallback.Count);
				foreach (Type1Point1 r in _allowCallback)
				{
					r.TestIdentifier(x);
				}
				x.BothWays();
			}

			x.BothWays();
		}

		/// <summary>
		/// autoPage defaults to false, and an empty element leaves pages and range sets as they
		/// were.
		/// </summary>
		internal void CleanUp(TOpenXmlReader x)
		{
			_asFlags = x.CanHandleType("autoPage", false);
			if (x.IsEmptyElement)
			{
				x.CreateFrom();
				return;
			}

			// The token taken before the reader moves on is what UpdateTab compares against to end
			// the loop.
			string osResults = x.PopToken();
			if (!x.CreateFrom()) return;
			while (!x.UpdateTab(osResults)) //Elements
			{
				switch (x.OpenIdSelector())
				{
					case "pages":
						_nilProtocol = x.XmlAndJson();
						break;
					case "rangeSets":
						MatchMember(x);
						break;
					// Unknown children are read with XmlAndJson just like pages, but the result is
					// thrown away.
					default:
						x.XmlAndJson();
						break;
				}
			}
		}

		/// <summary>
		/// Adds each rangeSet child to the list on top of any sets already there; other children
		/// are read and dropped.
		/// </summary>
		private void MatchMember(TOpenXmlReader d)
		{
			if (d.IsEmptyElement)
			{
				d.CreateFrom();
				return;
			}

			string sw = d.PopToken();
			if (!d.CreateFrom()) return;
			while (!d.UpdateTab(sw)) //MemberList
			{
				if (d.OpenIdSelector() == "rangeSet") _allowCallback.Add(Type1Point1.GetCookieData(d));
				else d.XmlAndJson();

			}

		}

#region SP
		/// <summary>
		/// Each range set adjusts itself, so with an empty list these three forwarding methods do
		/// nothing.
		/// </summary>
		internal void SetBufferBlock(FlexCel.Core.TXlsCellRange range, int firstSpacingRow, int lastSpacingRow, TCopyContext oauthFilter)
		{
			foreach (Type1Point1 r in _allowCallback)
			{
				r.CreateIsTrue(range, firstSpacingRow, lastSpacingRow, oauthFilter);
			}
		}
#endregion
		internal void MakeConfig(FlexCel.Core.TXlsCellRange range, int firstUserRow, int lastUserRow, TCopyContext oauthFilter)
		{
			foreach (Type1Point1 r in _allowCallback)
			{
				r.BindAggregate(range, firstUserRow, lastUserRow, oauthFilter);
			}
		}

		internal void ColorCompare(string parameterName, string expressionText)
		{
			foreach (Type1Point1 r in _allowCallback)
			{
				r.CreationImpl(parameterName, expressionText);
			}
		}
	}
	#endregion
}
