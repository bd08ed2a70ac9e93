/*
 * Two aggregators consume values one per Process call: one keeps a running sum where each value is
 * scaled by BaseValue raised to a power that grows by PowerStep per call, the other stores every
 * value in order for retrieval as an array.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal class Behavior1: IUserDefinedFunctionAggregator
    {
        private readonly double BaseValue;
        private readonly double InitialPower;
        private readonly double PowerStep;

        private double Sum;
        private double Count;

        public Behavior1(double aBaseValue, double aInitialPower, double aPowerStep)
        {
            BaseValue=aBaseValue;
            InitialPower=aInitialPower;
            PowerStep=aPowerStep;
        }

        public bool  Process(double value, out TFlxFormulaErrorValue error)
        {
            error=TFlxFormulaErrorValue.ErrNA;
            // Count is read before it increments, so the first value uses InitialPower; with
            // BaseValue 2, InitialPower 0, PowerStep 1, inputs 5 then 3 give 5*1 + 3*2 = 11.
            double val = value * Math.Pow(BaseValue,InitialPower+Count*PowerStep);
            // A NaN term adds zero but still advances Count.
            if (double.IsNaN(val)) val=0;
            Sum+=val;
            Count++;

            return true;
        }
        
        public object  NewImageWidth 
        {
            get 
            {
                // With no values processed the result is #N/A instead of 0.
                return Count == 0 ? (object)TFlxFormulaErrorValue.ErrNA : Sum; 
            }
        }
    }

    internal class OpenImagesPad : IUserDefinedFunctionAggregator
    {
        private readonly List<double> Values;

        public OpenImagesPad()
        {
            Values=new List<double>();
        }

        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error=TFlxFormulaErrorValue.ErrNoError;
            
            Values.Add(value);
            
            return true;
        }

        /// <summary>
        /// ToArray returns a copy, so callers cannot alter the collected list.
        /// </summary>
        internal double[] AtomNonDigits()
        {
            return Values.ToArray();
        }
    }}
