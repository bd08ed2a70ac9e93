/*
 * Writes tagged-PDF structure element objects and the marked-content operators that link page
 * content to them. HandleOrderBy brackets one element: between the object's begin and end calls it
 * writes the type, /P, /S and optional /Alt entries, then runs the callback for the children.
 * VectorReader writes the BDC and EMC operators, which must be used in pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region Base Seg


    internal partial class TStructTagWriter
	{
		protected BlackBranchVal Implements;
		protected SpinLock2 Pluralizer;
        protected MySubSource ReceivedTotal;
        protected TStructTagWriter(SpinLock2 w, BlackBranchVal refs, MySubSource seg)
		{
			this.Pluralizer = w;
			this.Implements = refs;
			this.ReceivedTotal = seg;
		}

        protected void HandleOrderBy(int objectId, int Kids, string typeName, string altName, Action writeContent)
        {
            // When Kids is not positive, the object is registered with the segment and /P is taken
            // from MapReduceMax; otherwise Kids itself is written as /P.
            if (Kids <= 0)
            {
                ReceivedTotal.Require(objectId);
            }

            PdbLine.Exception2(Implements, Pluralizer, objectId);

            Printf.AsText(Pluralizer);
            Printf.SetUiManager(Pluralizer, TPdfToken.TypeName, TPdfToken.StructElemName);

            int numKids = Kids <= 0 ? ReceivedTotal.MapReduceMax(Implements) : Kids;
            Printf.MakeShared(Pluralizer, TPdfToken.PName, PdbLine.AcquireLease(numKids));
            Printf.MakeShared(Pluralizer, TPdfToken.SName, "/" + typeName);
            if (!string.IsNullOrEmpty(altName)) Printf.MatchNumber(Pluralizer, TPdfToken.AltName, altName);

            writeContent();

            Printf.TestSkip(Pluralizer);
            PdbLine.SetShouldRaise(Pluralizer);
        }

        /// <summary>
        /// Gets a contiguous block of ids from the cross-reference; a count of zero or less returns
        /// -1.
        /// </summary>
        public int GetObjectIds(int NumContentTags)
        {
            return Implements.OpenWrite(NumContentTags);           
        }
	
        public void AddStructTag(int ObjectId, int NumKids, IEnumerable<int> ChildrenObjectIds, string TypeName, string AltName)
        {
            HandleOrderBy(ObjectId, NumKids, TypeName, AltName, delegate()
                {
                    // The id sequence is enumerated here, so a lazy source such as
                    // BazView.GetChildIds sees every range added so far.
                    MySubSource.SetEntryPoint(Pluralizer, ChildrenObjectIds);
                });
        }

		#endregion
    }
    internal static class VectorReader
    {
        internal static void GetContentNode(SpinLock2 w, string vectorOp, int contentId, string dictExtra)
        {
            SimpleProperty.GenTestForInts(w, "/" + vectorOp);
            // The property dictionary is always written, empty when there is no MCID and no extra
            // entries, so BDC has its operand.
            Printf.AsText(w);
            // A negative contentId omits the MCID entry; e.g. 3 writes the MCID key, a space and
            // 3.
            if (contentId >= 0)
            {
                SimpleProperty.GenTestForInts(w, IsExpression.EmitArrayNew(TPdfToken.MCIDName));
                SimpleProperty.GenTestForInts(w, " ");
                SimpleProperty.GenTestForInts(w, contentId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (!string.IsNullOrEmpty(dictExtra))
            {
                SimpleProperty.GenTestForInts(w, dictExtra);
            }

            Printf.TestSkip(w);
            SimpleProperty.IsString(w, IsExpression.EmitArrayNew(TPdfToken.CommandBDC));
        }

        internal static void SetRole(SpinLock2 w)
        {
            SimpleProperty.IsString(w, IsExpression.EmitArrayNew(TPdfToken.CommandEMC));
        }
    }
}
