/*
 * Holds a Thrift-serializable record with two optional fields: a boolean result and a setup-method
 * enum, each with a presence flag. Setting either property marks its flag in __isset. Write emits
 * only the flagged fields, and Read assigns through the properties, so presence survives a round
 * trip. ToString also lists only flagged fields. Read skips unknown field IDs and mismatched wire
 * types, so a payload that carries extra fields still reads.
 */
using System;
using Thrift;
using System.Text;
using Thrift.Protocol;
using Thrift.Transport;

namespace BelleLin
{
    [Serializable]
    public class CoAuthOnboardingSetupInfo : TBase
    {
        private bool _result;
        private CoAuthOnboardingSetupMethod _scriptType;

        /// <summary>
        /// The presence flags are public and mutable. Clearing one hides that field from Write and
        /// ToString, although its value stays in the backing field.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset
        {
            public bool result;
            public bool scriptType;
        }
        public bool Result
        {
            get
            {
                return _result;
            }
            set
            {
                // The setter marks presence before storing. Assigning the default false still
                // counts as set, so Write will emit it.
                __isset.result = true;
                this._result = value;
            }
        }

        public CoAuthOnboardingSetupMethod ScriptType
        {
            get
            {
                return _scriptType;
            }
            set
            {
                __isset.scriptType = true;
                this._scriptType = value;
            }
        }

        public CoAuthOnboardingSetupInfo()
        {
        }

        public void Read(TProtocol iprot)
        {
            // The recursion depth is raised for the whole read and lowered in finally, so an
            // exception mid-read still restores the counter.
            iprot.IncrementRecursionDepth();
            try
            {
                iprot.ReadStructBegin();
                while (true)
                {
                    TField field = iprot.ReadFieldBegin();
                    if (field.Type == TType.Stop)
                    {
                        break;
                    }
                    switch (field.ID)
                    {
                        case 1:
                            if (field.Type == TType.Bool)
                            {
                                // Assigning through the property rather than the field is what
                                // sets __isset.result.
                                Result = iprot.ReadBool();
                            }
                            else
                            {
                                TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 2:
                            if (field.Type == TType.I32)
                            {
                                // The cast does no range check, so an int with no matching enum
                                // member is stored as that raw number.
                                ScriptType = (CoAuthOnboardingSetupMethod)iprot.ReadI32();
                            }
                            else
                            {
                                TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        default:
                            TProtocolUtil.Skip(iprot, field.Type);
                            break;
                    }
                    iprot.ReadFieldEnd();
                }
                iprot.ReadStructEnd();
            }
            finally
            {
                iprot.DecrementRecursionDepth();
            }
        }

        public void Write(TProtocol oprot)
        {
            oprot.IncrementRecursionDepth();
            try
            {
                TStruct struc = new TStruct("CoAuthOnboardingSetupInfo");
                oprot.WriteStructBegin(struc);
                // One TField instance serves both fields. Its name, type and ID are all reassigned
                // before each WriteFieldBegin.
                TField field = new TField();
                if (__isset.result)
                {
                    field.Name = "result";
                    field.Type = TType.Bool;
                    field.ID = 1;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteBool(Result);
                    oprot.WriteFieldEnd();
                }
                if (__isset.scriptType)
                {
                    field.Name = "scriptType";
                    field.Type = TType.I32;
                    field.ID = 2;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteI32((int)ScriptType);
                    oprot.WriteFieldEnd();
                }
                // The stop marker ends the field list; Read's loop breaks when it meets
                // TType.Stop.
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }
            finally
            {
                oprot.DecrementRecursionDepth();
            }
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder("CoAuthOnboardingSetupInfo(");
            bool first = true;
            // The first flag keeps ", " off the first entry. For example, with only scriptType set
            // the output is "CoAuthOnboardingSetupInfo(ScriptType: <value>)", and with neither set
            // it is "CoAuthOnboardingSetupInfo()".
            if (__isset.result)
            {
                if (!first)
                {
                    builder.Append(", ");
                }
                first = false;
                builder.Append("Result: ");
                builder.Append(Result);
            }
            if (__isset.scriptType)
            {
                if (!first)
                {
                    builder.Append(", ");
                }
                first = false;
                builder.Append("ScriptType: ");
                builder.Append(ScriptType);
            }
            builder.Append(")");
            return builder.ToString();
        }
    }
}
