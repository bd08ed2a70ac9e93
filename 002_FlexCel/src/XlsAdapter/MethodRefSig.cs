using System;
using FlexCel.Core;
using Nullable = CoreXml.Nullable;

namespace FlexCel.XlsAdapter
{
	internal class MethodRefSig
	{
		internal ThingDto CorThread;
		internal CaptureGui TheFolder;
		internal SeatAssignment SigningElement;
		internal SampleWcf AsOfDateTime;
		internal Refund GmailEventData;
		internal FlexCel.Core.TypeRefProps EmptyTypeArray;

		internal MethodRefSig()
		{
			// The collection is created here so that NewJob and the summing methods can use it
			// without a null check.
			EmptyTypeArray = new FlexCel.Core.TypeRefProps();
		}

		internal void NewJob()
		{
			CorThread = null;
			TheFolder = null;
			SigningElement = null;
			AsOfDateTime = null;
			GmailEventData = null;
			// The record references are dropped, but the collection object is kept and reset
			// through Constructors().
			EmptyTypeArray.Constructors();
		}

		/// <summary>
		/// Each record is copied through LogOnModel.TestReplace with IsBoundary, and the collection
		/// through AdjustTag. A null source gives a fresh instance with no records and a new
		/// collection.
		/// </summary>
		internal static MethodRefSig WriteBlock(MethodRefSig TypeOfToken, CoreTick IsBoundary)
		{
			MethodRefSig u = new MethodRefSig();
			if (TypeOfToken != null)
			{
				u.CorThread = (ThingDto)LogOnModel.TestReplace(TypeOfToken.CorThread, IsBoundary);
				u.TheFolder = (CaptureGui)LogOnModel.TestReplace(TypeOfToken.TheFolder, IsBoundary);
				u.SigningElement = (SeatAssignment)LogOnModel.TestReplace(TypeOfToken.SigningElement, IsBoundary);
				u.AsOfDateTime = (SampleWcf)LogOnModel.TestReplace(TypeOfToken.AsOfDateTime, IsBoundary);
				u.GmailEventData = (Refund)LogOnModel.TestReplace(TypeOfToken.GmailEventData, IsBoundary);
				u.EmptyTypeArray = TypeOfToken.EmptyTypeArray.AdjustTag();
			}

			return u;
		}

		internal int ReceiveMessage()
		{
			int u = 0;
			// CorThread and SigningElement count only when WithException is set, TheFolder counts
			// whenever present, and AsOfDateTime only when AsDouble is true. GmailEventData and
			// the collection are left to EndOfLine5.
			if (CorThread != null && CorThread.WithException) u += CorThread.ChannelGetter();
			if (TheFolder != null) u += TheFolder.ChannelGetter();
			if (SigningElement != null && SigningElement.WithException) u += SigningElement.ChannelGetter();
			if (AsOfDateTime != null && AsOfDateTime.AsDouble) u += AsOfDateTime.ChannelGetter();

			return u;
		}

		#region EmitForDispose
		internal int EmitForDispose()
		{
			int u = 0;
			// Counts only CorThread and AsOfDateTime, under the same conditions as ReceiveMessage.
			if (CorThread != null && CorThread.WithException) u += CorThread.ChannelGetter();
			if (AsOfDateTime != null && AsOfDateTime.AsDouble) u += AsOfDateTime.ChannelGetter();
			return u;
		}

		#endregion

		#region Ext and Common
		internal int EndOfLine5()
		{
			int u = 0;
			if (GmailEventData != null) u += GmailEventData.ChannelGetter();
			// Each collection item is summed through TriggerType.Download. TestMatches passes the
			// same items in the same order to TriggerType.TestDownload.
			for (int i = 0; i < EmptyTypeArray.IntProperty; i ++) u += TriggerType.Download(EmptyTypeArray[i]);
			return u;
		}

		internal void OnMouseClick(MongoUtils CallLocation, CV_PMFR32_NVMA RunningSince)
		{
			// Uses the same order and conditions as ReceiveMessage; each ScrollDown call gets 0 as
			// its third argument.
			if (CorThread != null && CorThread.WithException) CorThread.ScrollDown(CallLocation, RunningSince, 0);
			if (TheFolder != null) TheFolder.ScrollDown(CallLocation, RunningSince, 0);
			if (SigningElement != null && SigningElement.WithException) SigningElement.ScrollDown(CallLocation, RunningSince, 0);
			if (AsOfDateTime != null && AsOfDateTime.AsDouble) AsOfDateTime.ScrollDown(CallLocation, RunningSince, 0);
		}

		internal void DecompileEvent(MongoUtils SourceContext, CV_PMFR32_NVMA FooValue)
		{
			if (CorThread != null && CorThread.WithException) CorThread.ScrollDown(SourceContext, FooValue, 0);
			if (AsOfDateTime != null && AsOfDateTime.AsDouble) AsOfDateTime.ScrollDown(SourceContext, FooValue, 0);
		}

		internal void TestMatches(MongoUtils LockTime, CV_PMFR32_NVMA BaseAdress)
		{
			if (GmailEventData != null) GmailEventData.ScrollDown(LockTime, BaseAdress, 0);
			for (int i = 0; i < EmptyTypeArray.IntProperty; i ++) TriggerType.TestDownload(LockTime, EmptyTypeArray[i]);
		}

		#endregion
	}
}
