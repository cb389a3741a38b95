/*
 * Defines a fixed set of schedule kinds as singleton objects, each carrying a numeric value, a
 * name and a Key string; ResolveByKey maps a key back to its singleton by searching Values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veldalin.Utilities.Miscellaneous;

namespace Veldalin.Api.Rest.Constants
{
    public abstract class ScheduleType : Enumeration
    {
        private static readonly ScheduleType _scheduleFile = new ScheduleFileType();
        private static readonly ScheduleType _primaveraDatabase = new PrimaveraDatabaseType();
        /// <summary>
        /// Static fields initialize in textual order, so the two singletons above must stay
        /// declared before this array; moved below it, the properties would still return null and
        /// the array would hold nulls.
        /// </summary>
        private static readonly ScheduleType[] _values = new[]
        {
            ScheduleFile, 
            PrimaveraDatabase
        };

        #region "Type definitions"

        /// <summary>
        /// Each private nested subclass fixes its own value, name and Key and is instantiated once
        /// in the static fields above.
        /// </summary>
        private class ScheduleFileType : ScheduleType
        {
            private const int _value = 2;
            private const string _name = "ScheduleFile";
            private const string _key = "Microsoft Project 2010";

            public ScheduleFileType()
                : base(_value, _name)
            {
            }

            public override string Key
            {
                get { return _key; }
            }
        }

        private class PrimaveraDatabaseType : ScheduleType
        {
            private const int _value = 3;
            private const string _name = "PrimaveraDatabase";
            private const string _key = "Primavera P6";

            public PrimaveraDatabaseType()
                : base(_value, _name)
            {
            }

            public override string Key
            {
                get { return _key; }
            }
        }

        #endregion

        protected ScheduleType(int value, string name)
            : base(value, name)
        {
            
        }

        public abstract string Key { get; }

        public static ScheduleType ScheduleFile
        {
            get { return _scheduleFile; }
        }

        public static ScheduleType PrimaveraDatabase
        {
            get { return _primaveraDatabase; }
        }

        public static IEnumerable<ScheduleType> Values
        {
            get { return _values; }
        }

        /// <summary>
        /// Matching ignores case, so "primavera p6" yields PrimaveraDatabase; an unknown or null
        /// key yields null, and SingleOrDefault throws if two Keys ever match the same text.
        /// </summary>
        public static ScheduleType ResolveByKey(string key)
        {
            return Values.SingleOrDefault(s => string.Equals(key, s.Key, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
