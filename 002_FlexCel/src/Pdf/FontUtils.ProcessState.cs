/*
 * Writes a PDF annotation as two objects: the annotation dictionary and its appearance, which is a
 * Form XObject. The four doubles from the constructor become the annotation Rect, and the last two
 * also size the form's BBox. Calls must run in order. GetFamily sets ProcessId, which Split1 uses
 * for the annotation's object. Split1, through SetResetPeriod, reserves SizeOfData, which
 * ScriptEngine, called from EchoEntry, later uses for the appearance object.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal abstract class ProcessState : Utilities
	{
        internal int ProcessId;
        internal int SizeOfData;

        internal double EventCategory;
        internal double ForceJson;
        internal double CurrentMethod;
        internal double Pdbver;

        internal abstract void MaxLinesTest(DockContainer XmlSerializer, DatabaseSchema EndTime, AbstractMargin TypeParsers);

        protected ProcessState(double SecondaryColor, double HasVariables, double MisfireTime, double Responses)
        {
            EventCategory = SecondaryColor;
            ForceJson = HasVariables;
            CurrentMethod = MisfireTime;
            Pdbver = Responses;
        }

        internal virtual int GetFamily(DatabaseSchema SingleEntry)
        {
            ProcessId = SingleEntry.ToRoute();
            return ProcessId;
        }

        /// <summary>
        /// Starts the object ProcessId. It writes the Type, Rect, modification date, flags and
        /// Border entries, then opens the AP dictionary. The annotation dictionary is left open for
        /// a subclass to add entries before EchoEntry closes it.
        /// </summary>
        protected void Split1(DockContainer Lastname, DatabaseSchema RouteCache)
        {
            Notify.IsPathRooted(RouteCache, Lastname, ProcessId);
            ArglistCall(Lastname);
            FromRgbColor(Lastname, TPdfToken.TypeName, TPdfToken.AnnotName);
            HasExtension(Lastname, TPdfToken.RectName, StubBehavior.CreateClient(new TUIRectangle(EventCategory, ForceJson, CurrentMethod, Pdbver), true));
            DateTime ModifiedDate = Balancing.Inflate();
            HasExtension(Lastname, TPdfToken.MName, Balancing.GetEvenNumbers(ModifiedDate));
            ForwardChar2(Lastname, TPdfToken.FName, 4);
            FromRgbColor(Lastname, TPdfToken.BorderName, TPdfToken.Border0);
            SetResetPeriod(Lastname, RouteCache);
        }

        /// <summary>
        /// Reserves the appearance object number now, so that the N entry can point to it before
        /// that object is written.
        /// </summary>
        private void SetResetPeriod(DockContainer ValueAsInt, DatabaseSchema RuntimeVersion)
        {
            SizeOfData = RuntimeVersion.ToRoute();
            Choice.GetValueAsLong(ValueAsInt, TPdfTokens.GetString(TPdfToken.APName));
            ArglistCall(ValueAsInt);
            HasExtension(ValueAsInt, TPdfToken.NName, Notify.TryMasterJoin(SizeOfData));
            GetAssetUrls(ValueAsInt);
        }
        /// <summary>
        /// Closes the AP dictionary, then the annotation dictionary and object, before starting the
        /// appearance object.
        /// </summary>
        protected void EchoEntry(DockContainer HandlesClause, DatabaseSchema CommitStamp)
        {
            GetAssetUrls(HandlesClause);
            Notify.PassThruArray(HandlesClause);
            ScriptEngine(HandlesClause, CommitStamp);
        }
        
        private void ScriptEngine(DockContainer Notnull, DatabaseSchema IsFrozen)
        {
            Notify.IsPathRooted(IsFrozen, Notnull, SizeOfData);
            ArglistCall(Notnull);
            ForwardChar2(Notnull, TPdfToken.LengthName, 0);
            FromRgbColor(Notnull, TPdfToken.TypeName, TPdfToken.XObjectName);
            FromRgbColor(Notnull, TPdfToken.SubtypeName, TPdfToken.FormName);
            // The BBox starts at 0,0 and uses only the last two constructor values, so the form is
            // drawn in its own coordinate space.
            HasExtension(Notnull, TPdfToken.BBoxName, StubBehavior.Substitute3(new TUIRectangle(0, 0, CurrentMethod, Pdbver), true));
            GetAssetUrls(Notnull);
            BlockingQueue.MakePinnedType(Notnull);
            BlockingQueue.ReadToEnd(Notnull);
            Notify.PassThruArray(Notnull);
        }
	}
}
