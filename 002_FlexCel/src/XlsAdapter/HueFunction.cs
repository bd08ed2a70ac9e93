/*
 * Acts as a base for an element that owns a list of T children and a saved set of attributes.
 * AddMimeType captures the attributes from a StepDefinition. TestPush writes the element: start
 * tag, attributes, optional refresh flags, each child, then the closing call. Rebase, Open16 and
 * IsDayExcluded forward to every non-null child. ReverseMap builds a new instance through
 * UpsertMany, converts each child through BigInteger.Refresh, and copies the attribute entries
 * into a new array.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class HueFunction<T> where T: Slink32
	{
		private FindAllCommand[] SingleNodeJs;

		protected List<T> LabelError;

		internal abstract long AutoIndexId { get; }

		protected HueFunction()
		{
			LabelError = new List<T>();
		}

		/// <summary>
		/// id, invalid, refreshOnLoad and upgradeOnRefresh are dropped here, so TestPush alone
		/// decides whether those are written. Passing true re-adds invalid as "true", placed first.
		/// </summary>
		protected void AddMimeType(StepDefinition downloadPath, bool lineNumbers)
		{
			List<FindAllCommand> att = new List<FindAllCommand>();
			if (lineNumbers) 
				att.Add(new FindAllCommand("", "invalid", "true", ""));

			foreach (FindAllCommand attr in downloadPath.MixinsArgs())
			{
				if (attr.Event5 != "id" && attr.Event5 != "invalid" && attr.Event5 != "refreshOnLoad" && attr.Event5 != "upgradeOnRefresh") att.Add(attr);
			}
			SingleNodeJs = att.ToArray();
		}

		internal void TestPush(FirstEnum writeFileContext, string TA, bool changedFieldsList)
		{
			// Nothing is written at all unless AddMimeType has run.
			if (SingleNodeJs == null) return;
			writeFileContext.LineUp1(TA, true);
			foreach (FindAllCommand attr in SingleNodeJs)
			{
				// Namespace declaration attributes are left out of the attribute loop.
				if (attr.Invmask != "http://www.w3.org/2000/xmlns/")
				{
					if (attr.Event5 == "cacheId")
					{
						// A saved cacheId value is replaced with this instance's AutoIndexId.
						writeFileContext.GetUser("cacheId", AutoIndexId);
					}
					else
						writeFileContext.IsType(attr.NonceLock, attr.Invmask, attr.Event5, attr.VerArgs);
				}
			}

			if (changedFieldsList) 
			{
				writeFileContext.LineDown1("refreshOnLoad", true);
				writeFileContext.LineDown1("upgradeOnRefresh", true);
			}

			foreach (T c in LabelError)
			{
				c.CountIs2(writeFileContext);
			}

			writeFileContext.FilterEndpoint();
		}


		internal abstract HueFunction<T> UpsertMany();

		internal void Rebase(TXlsCellRange tempFile, int ifRedir, int deviceOS, AdHocHandler TT)
		{
			for (int i = 0; i < LabelError.Count; i++)
			{
				T o = LabelError[i];
				if (o != null) o.TestFunction(tempFile, ifRedir, deviceOS, TT);
			}
		}
    
		internal void Open16(TXlsCellRange synthesized, int smtpPassword, int responseText, AdHocHandler parentFolder)
		{
			for (int i = 0; i < LabelError.Count; i++)
			{
				T o = LabelError[i];
				if (o != null) o.EmitEvents(synthesized, smtpPassword, responseText, parentFolder);
			}
		}

		internal void IsDayExcluded(int readWindow, int isCompiling, BsonDouble pauseRequested)
		{
			for (int i = 0; i < LabelError.Count; i++)
			{
				T o = LabelError[i];
				if (o != null) o.RawChildValues(readWindow, isCompiling, pauseRequested);
			}
		}

		internal virtual HueFunction<T> ReverseMap(AdHocHandler fieldsToSend)
		{
			HueFunction<T> a = UpsertMany();

			for (int i = 0; i < LabelError.Count; i++)
			{
				T o = LabelError[i];
				// Null children are left out of the copy, unlike BehaviorNode.Test2x3 which keeps
				// nulls.
				if (o != null) a.LabelError.Add((T)BigInteger.Refresh(o, fieldsToSend));
			}

			if (SingleNodeJs != null)
			{
				// The array is new but holds the same attribute entries as the source.
				a.SingleNodeJs = new FindAllCommand[SingleNodeJs.Length];
				for (int i = 0; i < SingleNodeJs.Length; i++)
				{
					a.SingleNodeJs[i] = SingleNodeJs[i];
				}
			}
			return a;
		}
	}
}
