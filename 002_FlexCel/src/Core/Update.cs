/*
 * Records positions within the string Disposable as callers report them, then slices that string
 * into sections and derives numbers from those positions. ProcessRPC, TypeToString and
 * ReadSections each mark one kind of position and expect indexes in ascending order. Every index
 * field starts at -1, meaning unset, and each section property assumes the positions it reads are
 * set. GetRoomType splits a value into the Sending, Field0 and Unescaped parts.
 */
using System;

namespace FlexCel.Core
{
    internal class Update
    {
        public string Disposable;
        public int SyncingDown;
        public bool StartY;
        public int Versions = -1;
        public int SymKeyMap = -1;
        public int RowKey = -1;
        public int Conditions = -1;
        public int ElseIf = -1;
        /// <summary>
        /// A value above 0 turns on IsDefault, which changes both Branch and GetRoomType;
        /// GetRoomType then copies this value into Unescaped.
        /// </summary>
        public double ServerTooBusy = -1;
        public double Sending;
        public double Field0;
        public double Unescaped;

        public Update(string IsResuming, int Durable)
        {
            Disposable = IsResuming;
            SyncingDown = Durable;
        }

        public bool AddDevices
        {
            get
            {
                return this.Conditions >= 0;
            }
        }

        public bool SomeOtherParam
        {
            get
            {
                return this.SymKeyMap >= 0;
            }
        }

        public bool Symbols
        {
            get
            {
                return this.Versions >= 0;
            }
        }

        public double TwoFactorSms
        {
            get
            {
                // Gives the largest number with as many digits as the positions from SymKeyMap to
                // RowKey. Example: SymKeyMap 5 and RowKey 7 give 3 digits, so the result is 999.
                int len = this.RowKey - this.SymKeyMap + 1;
                return Math.Pow(10, len) - 1;
            }
        }

        public  bool CanceledText
        {
            get
            {
                return this.Symbols;
            }
        }

        public string TraceEventType
        {
            get
            {
                // Text from SyncingDown up to, but not including, Conditions.
                return this.Disposable.Substring(this.SyncingDown, this.Conditions - this.SyncingDown);
            }
        }

        public string Extract
        {
            get
            {
                // With StartY set, the section starts at Conditions instead of SyncingDown.
                if (this.StartY) return this.Disposable.Substring(this.Conditions, this.Versions - this.Conditions);
                return this.Disposable.Substring(this.SyncingDown, this.Versions - this.SyncingDown);
            }
        }

        public string Branch
        {
            get
            {
                // Empty when SymKeyMap is unset or lies before Versions. In IsDefault mode the
                // text strictly between Versions and SymKeyMap gets a trailing '#'; otherwise the
                // text runs through RowKey inclusive.
                if (this.SymKeyMap < this.Versions || this.SymKeyMap < 0) return "";
                if (IsDefault) return this.Disposable.Substring(this.Versions + 1, this.SymKeyMap - this.Versions - 1) + "#";
                return this.Disposable.Substring(this.Versions + 1, this.RowKey - this.Versions);
            }
        }

        public string Entity
        {
            get
            {
                if (this.RowKey < 0 || this.RowKey >= this.Disposable.Length) return "";
                return this.Disposable.Substring(this.RowKey + 1);
            }
        }

        public  string WhenEmpty
        {
            get
            {
                return this.TraceEventType.ToUpperInvariant();
            }
        }

        public  string Virtual
        {
            get
            {
                return this.Extract.ToUpperInvariant();
            }
        }

        public  string ValidatorType
        {
            get
            {
                return this.Branch.ToUpperInvariant();
            }
        }

        public  string TextContent
        {
            get
            {
                return this.Entity.ToUpperInvariant();
            }
        }

        internal void ProcessRPC(int Headers)
        {
            // Example: positions 2 and 3 followed by 6 leave ElseIf at 3, and 3 is not 5, so
            // StartY is set and Conditions restarts at 6.
            if (this.ElseIf >= 0 && this.ElseIf != Headers - 1) //ref gets changes inbetween. Ignore the skipped one.
            {
                StartY = true;
                this.Conditions = Headers;
            }
            if (this.Conditions < 0) this.Conditions = Headers;
            this.ElseIf = Headers;
        }

        internal void TypeToString(int Namespaces)
        {
            if (this.SymKeyMap < 0)
                this.SymKeyMap = Namespaces;
            // RowKey grows only while positions stay contiguous. Example: 4, 5 and 6 give
            // SymKeyMap 4 and RowKey 6, and a later 9 leaves RowKey at 6.
            if (this.RowKey < 0 || this.RowKey == Namespaces - 1)
                this.RowKey = Namespaces;
        }

        internal void ReadSections(int MaxForwards)
        {
            // Only the first position reported is kept.
            if (this.Versions < 0)
                this.Versions = MaxForwards;
        }

        internal void GetRoomType(double ILRange)
        {
            if (IsDefault)
            {
                Unescaped = ServerTooBusy;
                if (StartY)
                {
                    Sending = Math.Floor(ILRange);
                    // The value splits into a whole part and a rounded fraction; the rounding can
                    // reach Unescaped, so it carries into Sending. Example: 2.999 with
                    // ServerTooBusy 100 gives Sending 2 and Field0 100, then Sending 3 and Field0
                    // 0.
                    Field0 = Math.Round((ILRange - Sending) * Unescaped);
                    if (Field0 >= Unescaped) { Sending++; Field0 -= Unescaped; }
                }
                else
                {
                    Field0 = Math.Round(ILRange * Unescaped); 
                }
                
                return;
            }

            // Outside IsDefault mode, RegisterAbout.EqualBytes fills all three outputs, taking
            // TwoFactorSms and StartY as inputs.
            RegisterAbout.EqualBytes(ILRange, TwoFactorSms, StartY, out Field0, out Unescaped, out Sending);
        }

        public bool IsDefault
        {
            get
            {
                return this.ServerTooBusy > 0;
            }
        }

        public bool DivisibleBy
        {
            get
            {
                return IsDefault & !StartY;
            }
        }

    }
}
