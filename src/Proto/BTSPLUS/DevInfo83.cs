/*
 * Describes a 4S device as a tree of messages. DevInfo83 holds the main unit's GUID, version and
 * function bytes. It then holds repeated lists of XWJ sub units, channel map entries,
 * parallel-group members and chamber or device mappings, plus an optional external-adapter blob.
 * Each child type is its own message with numbered fields passed to a FieldWalker, and DevInfo83
 * hands its child lists to the walker through Message calls. RealChlID in the channel map lines up
 * with the channel bit masks in XwjInfoList. Parallel and chamber entries name channels by UnitID
 * and ChlID, as the channel map does. Builders append list entries through Add, which takes no
 * field number.
 */
using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSPLUS
{
    /// <summary>One XWJ (sub unit) of a 4S device.</summary>
    public sealed class TProtoXwjInfo83 : GeneratedMessage<TProtoXwjInfo83, TProtoXwjInfo83.Builder>
    {
        private uint _xwjNo;
        /// <summary>
        /// To test for English, check (Function &amp; 0x80000000) != 0.
        /// </summary>
        private uint _function;
        private ByteString _guidNo = ByteString.Empty;
        private ByteString _guidTime = ByteString.Empty;
        private ByteString _softVersion = ByteString.Empty;
        private uint _chlType;
        /// <summary>
        /// For example, with XwjNo 2 and XwjChannel 0x05, bits 0 and 2 are set. That gives real
        /// channels (2 - 1) * 8 + 0 = 8 and (2 - 1) * 8 + 2 = 10. A mask of 0 gives no channels.
        /// </summary>
        private uint _xwjChannel;
        private float _chgRange;
        private float _dChgRange;
        /// <summary>
        /// The readonly list is filled in place. The builder fills it with AddCurrRange, in call
        /// order.
        /// </summary>
        private readonly PopsicleList<float> _currRange = new PopsicleList<float>();
        private float _volRange;
        private float _tempRange;
        private float _innerResRange;

        /// <summary>XWJ number, from 1.</summary>
        public uint XwjNo => _xwjNo;

        /// <summary>Function word; bit 31 set means English.</summary>
        public uint Function => _function;

        /// <summary>Serial GUID (16 bytes).</summary>
        public ByteString GuidNo => _guidNo;

        /// <summary>Time the GUID was given (text).</summary>
        public ByteString GuidTime => _guidTime;

        /// <summary>Software version (text).</summary>
        public ByteString SoftVersion => _softVersion;

        /// <summary>Kind of its channels (a ChlType.type value).</summary>
        public uint ChlType => _chlType;

        /// <summary>Mask of its channels: bit n is real channel (XwjNo - 1) * 8 + n.</summary>
        public uint XwjChannel => _xwjChannel;

        /// <summary>Charge current range, in mA.</summary>
        public float ChgRange => _chgRange;

        /// <summary>Discharge current range, in mA.</summary>
        public float DChgRange => _dChgRange;

        /// <summary>Current ranges of the steps, in mA.</summary>
        public IList<float> CurrRangeList => _currRange;

        /// <summary>Voltage range, in mV.</summary>
        public float VolRange => _volRange;

        public float TempRange => _tempRange;

        public float InnerResRange => _innerResRange;

        /// <summary>
        /// Field 10 is the list, so it is passed without ref. Every other field is a single value
        /// passed by ref, and the call kind must match its type.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _xwjNo);
            w.UInt32(2, ref _function);
            w.Bytes(3, ref _guidNo);
            w.Bytes(4, ref _guidTime);
            w.Bytes(5, ref _softVersion);
            w.UInt32(6, ref _chlType);
            w.UInt32(7, ref _xwjChannel);
            w.Float(8, ref _chgRange);
            w.Float(9, ref _dChgRange);
            w.Float(10, _currRange);
            w.Float(11, ref _volRange);
            w.Float(12, ref _tempRange);
            w.Float(13, ref _innerResRange);
        }

        /// <summary>
        /// There is no setter for Function, so the English bit comes only from the walker in
        /// Fields.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<TProtoXwjInfo83, Builder>
        {
            public Builder SetXwjNo(uint value)
            {
                return Set(1, ref Edit()._xwjNo, value);
            }

            public Builder SetGuidNo(ByteString value)
            {
                return Set(3, ref Edit()._guidNo, value);
            }

            public Builder SetGuidTime(ByteString value)
            {
                return Set(4, ref Edit()._guidTime, value);
            }

            public Builder SetSoftVersion(ByteString value)
            {
                return Set(5, ref Edit()._softVersion, value);
            }

            public Builder SetChlType(uint value)
            {
                return Set(6, ref Edit()._chlType, value);
            }

            public Builder SetXwjChannel(uint value)
            {
                return Set(7, ref Edit()._xwjChannel, value);
            }

            public Builder SetChgRange(float value)
            {
                return Set(8, ref Edit()._chgRange, value);
            }

            public Builder SetDChgRange(float value)
            {
                return Set(9, ref Edit()._dChgRange, value);
            }

            /// <summary>
            /// Unlike Set, Add is given the list and not a field number. The list is tied to field
            /// 10 only by the walker call in Fields.
            /// </summary>
            public Builder AddCurrRange(float value)
            {
                return Add(Edit()._currRange, value);
            }

            public Builder SetVolRange(float value)
            {
                return Set(11, ref Edit()._volRange, value);
            }

            public Builder SetTempRange(float value)
            {
                return Set(12, ref Edit()._tempRange, value);
            }

            public Builder SetInnerResRange(float value)
            {
                return Set(13, ref Edit()._innerResRange, value);
            }
        }
    }

    /// <summary>
    /// One channel of a 4S device: a main channel (AuxID 0) or an aux channel of one.
    /// </summary>
    public sealed class TProtoChlMap83 : GeneratedMessage<TProtoChlMap83, TProtoChlMap83.Builder>
    {
        private uint _auxID;
        private uint _unitID;
        private uint _chlID;
        /// <summary>
        /// The real channel gives back its XWJ and mask bit. For example, RealChlID 10 is in XWJ 10
        /// / 8 + 1 = 2, at bit 10 % 8 = 2 of that XWJ's XwjChannel.
        /// </summary>
        private uint _realChlID;
        /// <summary>
        /// This field and TProtoXwjInfo83.ChlType take values from the same ChlType.type set.
        /// </summary>
        private uint _chlType;

        /// <summary>Aux ID; 0 for a main channel.</summary>
        public uint AuxID => _auxID;

        public uint UnitID => _unitID;

        /// <summary>Channel ID (of the main channel for an aux channel).</summary>
        public uint ChlID => _chlID;

        /// <summary>Real channel, from 0; 8 per XWJ.</summary>
        public uint RealChlID => _realChlID;

        /// <summary>Kind of channel (a ChlType.type value).</summary>
        public uint ChlType => _chlType;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _auxID);
            w.UInt32(2, ref _unitID);
            w.UInt32(3, ref _chlID);
            w.UInt32(4, ref _realChlID);
            w.UInt32(5, ref _chlType);
        }

        public sealed class Builder : GeneratedBuilder<TProtoChlMap83, Builder>
        {
            public Builder SetAuxID(uint value)
            {
                return Set(1, ref Edit()._auxID, value);
            }

            public Builder SetUnitID(uint value)
            {
                return Set(2, ref Edit()._unitID, value);
            }

            public Builder SetChlID(uint value)
            {
                return Set(3, ref Edit()._chlID, value);
            }

            public Builder SetRealChlID(uint value)
            {
                return Set(4, ref Edit()._realChlID, value);
            }

            public Builder SetChlType(uint value)
            {
                return Set(5, ref Edit()._chlType, value);
            }
        }
    }

    /// <summary>
    /// One channel of a parallel group; the first of a group is the main channel.
    /// </summary>
    public sealed class TProtoParalInfo83
        : GeneratedMessage<TProtoParalInfo83, TProtoParalInfo83.Builder>
    {
        /// <summary>
        /// Members of one group share a ParalID, and their order in ParalInfoList matters. For
        /// example, the entries (ParalID 1, ChlID 3) then (ParalID 1, ChlID 4) make channel 3 the
        /// main channel, and swapping them makes channel 4 the main channel.
        /// </summary>
        private uint _paralID;
        private uint _unitID;
        private uint _chlID;

        /// <summary>Group ID.</summary>
        public uint ParalID => _paralID;

        public uint UnitID => _unitID;

        public uint ChlID => _chlID;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _paralID);
            w.UInt32(2, ref _unitID);
            w.UInt32(3, ref _chlID);
        }

        public sealed class Builder : GeneratedBuilder<TProtoParalInfo83, Builder>
        {
            public Builder SetParalID(uint value)
            {
                return Set(1, ref Edit()._paralID, value);
            }

            public Builder SetUnitID(uint value)
            {
                return Set(2, ref Edit()._unitID, value);
            }

            public Builder SetChlID(uint value)
            {
                return Set(3, ref Edit()._chlID, value);
            }
        }
    }

    /// <summary>One channel mapped to a chamber or other external device.</summary>
    public sealed class TProtoTempBox83 : GeneratedMessage<TProtoTempBox83, TProtoTempBox83.Builder>
    {
        /// <summary>
        /// A value of 0 means a chamber; other values mean other kinds of external device.
        /// </summary>
        private uint _otherDevType;
        private uint _unitID;
        private uint _chlID;
        private uint _tempBoxID;
        private uint _floorID;

        /// <summary>Kind of device (an OtherDev.type value; 0 is a chamber).</summary>
        public uint OtherDevType => _otherDevType;

        public uint UnitID => _unitID;

        public uint ChlID => _chlID;

        /// <summary>Chamber (or device) ID.</summary>
        public uint TempBoxID => _tempBoxID;

        public uint FloorID => _floorID;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _otherDevType);
            w.UInt32(2, ref _unitID);
            w.UInt32(3, ref _chlID);
            w.UInt32(4, ref _tempBoxID);
            w.UInt32(5, ref _floorID);
        }

        /// <summary>
        /// Has no setters, so every field here gets its value only through the walker in Fields.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<TProtoTempBox83, Builder>
        {
        }
    }

    /// <summary>Device info of a 4S device.</summary>
    public sealed class DevInfo83 : GeneratedMessage<DevInfo83, DevInfo83.Builder>
    {
        private ByteString _guidNo = ByteString.Empty;
        private ByteString _softVersion = ByteString.Empty;
        /// <summary>
        /// Each entry holds one function byte, widened to a uint.
        /// </summary>
        private readonly PopsicleList<uint> _zwjFunc = new PopsicleList<uint>();
        private readonly PopsicleList<TProtoXwjInfo83> _xwjInfo = new PopsicleList<TProtoXwjInfo83>();
        /// <summary>
        /// An aux entry has a nonzero AuxID, and its ChlID names its main channel. Because a main
        /// entry comes before its aux entries, that main entry has already been read when its aux
        /// entries appear.
        /// </summary>
        private readonly PopsicleList<TProtoChlMap83> _chlMap = new PopsicleList<TProtoChlMap83>();
        private readonly PopsicleList<TProtoParalInfo83> _paralInfo = new PopsicleList<TProtoParalInfo83>();
        private readonly PopsicleList<TProtoTempBox83> _tempBox = new PopsicleList<TProtoTempBox83>();
        /// <summary>
        /// Starts as ByteString.Empty. HasExtAdapter, through Has(8), tells whether field 8 was
        /// sent, so an empty blob is not needed as a marker.
        /// </summary>
        private ByteString _extAdapter = ByteString.Empty;

        /// <summary>Serial GUID of the main unit (16 bytes).</summary>
        public ByteString GuidNo => _guidNo;

        /// <summary>Software version of the main unit (text).</summary>
        public ByteString SoftVersion => _softVersion;

        /// <summary>Function bytes of the main unit, one per entry.</summary>
        public IList<uint> ZwjFuncList => _zwjFunc;

        public IList<TProtoXwjInfo83> XwjInfoList => _xwjInfo;

        /// <summary>Channel map; a main channel comes before its aux channels.</summary>
        public IList<TProtoChlMap83> ChlMapList => _chlMap;

        public IList<TProtoParalInfo83> ParalInfoList => _paralInfo;

        /// <summary>Chamber and external-device maps.</summary>
        public IList<TProtoTempBox83> TempBoxList => _tempBox;

        /// <summary>
        /// External adapter: 0, type, IP (4 bytes), configuration GUID (16 bytes).
        /// </summary>
        public ByteString ExtAdapter => _extAdapter;

        public bool HasExtAdapter => Has(8);

        /// <summary>
        /// The repeated child messages are passed to the walker through Message calls under numbers
        /// 4 to 7, and the repeated uints through UInt32. Like the other lists, they go without ref
        /// because the list objects are never replaced.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _guidNo);
            w.Bytes(2, ref _softVersion);
            w.UInt32(3, _zwjFunc);
            w.Message(4, _xwjInfo);
            w.Message(5, _chlMap);
            w.Message(6, _paralInfo);
            w.Message(7, _tempBox);
            w.Bytes(8, ref _extAdapter);
        }

        /// <summary>
        /// There is no adder for TempBoxList and no setter for ExtAdapter, so those two get values
        /// only through the walker in Fields. The Add methods append in call order, so call
        /// AddChlMap for a main channel before its aux channels, and call AddParalInfo for a
        /// group's main channel first.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<DevInfo83, Builder>
        {
            public Builder SetGuidNo(ByteString value)
            {
                return Set(1, ref Edit()._guidNo, value);
            }

            public Builder SetSoftVersion(ByteString value)
            {
                return Set(2, ref Edit()._softVersion, value);
            }

            public Builder AddZwjFunc(uint value)
            {
                return Add(Edit()._zwjFunc, value);
            }

            public Builder AddXwjInfo(TProtoXwjInfo83 value)
            {
                return Add(Edit()._xwjInfo, value);
            }

            public Builder AddChlMap(TProtoChlMap83 value)
            {
                return Add(Edit()._chlMap, value);
            }

            public Builder AddParalInfo(TProtoParalInfo83 value)
            {
                return Add(Edit()._paralInfo, value);
            }
        }
    }
}
