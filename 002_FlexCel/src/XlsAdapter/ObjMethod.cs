/*
 * Groups four optional reference-typed values and produces independent copies of them through
 * TestBadInsert.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    struct ObjMethod
    {
        public TBlipTransformList MaxDaysInMonth;

        public TrampolineSym ProtectThunk;

        public TSVGBlip DefaultTarget;

        public string[] InvertEffect;

        /// <summary>
        /// Assigning the struct would share the four references. Instead, each non-null member is
        /// duplicated through Clone, CreateDB or a fresh array, and null stays null. The new array
        /// still holds the same string instances.
        /// </summary>
        public ObjMethod TestBadInsert()
        {
            ObjMethod c = new ObjMethod();

            c.MaxDaysInMonth = null;
            if (this.MaxDaysInMonth != null)
                c.MaxDaysInMonth = (TBlipTransformList)this.MaxDaysInMonth.Clone();

            c.ProtectThunk = null;
            if (this.ProtectThunk != null)
                c.ProtectThunk = (TrampolineSym)this.ProtectThunk.CreateDB();

            // DefaultTarget is cloned only when present.
            c.DefaultTarget = this.DefaultTarget == null ? null : this.DefaultTarget.Clone();
            
            c.InvertEffect = null;
            if (this.InvertEffect != null)
            {
                c.InvertEffect = new string[this.InvertEffect.Length];
                this.InvertEffect.CopyTo(c.InvertEffect, 0);
            }

            return c;
        }
    }
}
