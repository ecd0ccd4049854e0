/*
 * Declares the messages that start channels. A TStartChl names one channel and its battery
 * barcode, and TStartChlStep groups such channels under one step file GUID. TPacketStartInfo and
 * TRespStartInfo each carry a list of those groups, with the reply also filling IsExist per group.
 * Each message with data overrides Fields, which pairs every backing field with a field number.
 * Each builder reads through Peek() and writes through Edit() using the same number, so the
 * numbers in Fields and in the setters must agree.
 */
using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSPLUS
{
    /// <summary>
    /// One channel inside a step group; it does not implement ProtoInterface, so here it appears
    /// only nested in TStartChlStep.ChsList.
    /// </summary>
    public sealed class TStartChl : GeneratedMessage<TStartChl, TStartChl.Builder>
    {
        private uint _chNo;
        /// <summary>
        /// Starts as ByteString.Empty rather than null, so Barcode returns an empty value before
        /// anything is assigned.
        /// </summary>
        private ByteString _barcode = ByteString.Empty;

        public uint ChNo => _chNo;

        /// <summary>Barcode of the battery (UTF-8 text); absent if none.</summary>
        public ByteString Barcode => _barcode;

        /// <summary>
        /// Field 1 is the channel number and field 2 the barcode; the builder setters below pass
        /// the same numbers 1 and 2.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _chNo);
            w.Bytes(2, ref _barcode);
        }

        public sealed class Builder : GeneratedBuilder<TStartChl, Builder>
        {
            public uint ChNo
            {
                get { return Peek().ChNo; }
                // Passing field number 1 ties this write to the same number Fields uses for _chNo;
                // a different number here would make the setter and Fields disagree.
                set { Set(1, ref Edit()._chNo, value); }
            }

            /// <summary>Barcode of the battery (UTF-8 text); absent if none.</summary>
            public ByteString Barcode
            {
                get { return Peek().Barcode; }
                set { Set(2, ref Edit()._barcode, value); }
            }
        }
    }

    /// <summary>Channels that start with one step file.</summary>
    public sealed class TStartChlStep : GeneratedMessage<TStartChlStep, TStartChlStep.Builder>
    {
        private ByteString _stepGuid = ByteString.Empty;
        /// <summary>
        /// Readonly and created with the message, so builders fill this same list in place through
        /// Edit()._chs instead of replacing it.
        /// </summary>
        private readonly PopsicleList<TStartChl> _chs = new PopsicleList<TStartChl>();
        private uint _isExist;

        /// <summary>GUID of the step file (16 bytes).</summary>
        public ByteString StepGuid => _stepGuid;

        public IList<TStartChl> ChsList => _chs;

        /// <summary>In a reply: non-zero if the device already holds the step file.</summary>
        public uint IsExist => _isExist;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _stepGuid);
            // A repeated message field: unlike the scalar calls, it takes the list itself rather
            // than a ref, since the list field is readonly and filled in place.
            w.Message(2, _chs);
            w.UInt32(3, ref _isExist);
        }

        public sealed class Builder : GeneratedBuilder<TStartChlStep, Builder>
        {
            /// <summary>GUID of the step file (16 bytes).</summary>
            public ByteString StepGuid
            {
                get { return Peek().StepGuid; }
                set { Set(1, ref Edit()._stepGuid, value); }
            }

            /// <summary>
            /// List access goes through Edit(), the call the setters use, not Peek(). The builder
            /// has no IsExist setter, so it can't set that field.
            /// </summary>
            public IList<TStartChl> ChsList => Edit()._chs;
        }
    }

    /// <summary>Request START_INFO: the channels to start and their step files.</summary>
    public sealed class TPacketStartInfo
        : GeneratedMessage<TPacketStartInfo, TPacketStartInfo.Builder>, ProtoInterface
    {
        /// <summary>
        /// Field 1 holds one TStartChlStep per step file; for example, two step files over three
        /// channels give two entries whose ChsList hold three TStartChl between them.
        /// </summary>
        private readonly PopsicleList<TStartChlStep> _chAndStep = new PopsicleList<TStartChlStep>();

        /// <summary>One entry per step file.</summary>
        public IList<TStartChlStep> ChAndStepList => _chAndStep;

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, _chAndStep);
        }

        public sealed class Builder : GeneratedBuilder<TPacketStartInfo, Builder>
        {
            /// <summary>One entry per step file.</summary>
            public IList<TStartChlStep> ChAndStepList => Edit()._chAndStep;
        }
    }

    /// <summary>
    /// Reply RESP_START_INFO; to a query (SubFlag.Query) it tells per step file whether the device
    /// holds it.
    /// </summary>
    public sealed class TRespStartInfo
        : GeneratedMessage<TRespStartInfo, TRespStartInfo.Builder>, ProtoInterface
    {
        private readonly PopsicleList<TStartChlStep> _chAndStep = new PopsicleList<TStartChlStep>();

        /// <summary>The entries of the request, with IsExist filled.</summary>
        public IList<TStartChlStep> ChAndStepList => _chAndStep;

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, _chAndStep);
        }

        public sealed class Builder : GeneratedBuilder<TRespStartInfo, Builder>
        {
            /// <summary>
            /// Appends one group at a time and returns the builder, so calls can chain; unlike
            /// TPacketStartInfo's builder, it exposes no list property.
            /// </summary>
            public Builder AddChAndStep(TStartChlStep value)
            {
                return Add(Edit()._chAndStep, value);
            }
        }
    }

    /// <summary>Reply RESP_START_REMARK_INFO.</summary>
    public sealed class TRespRemarkInfo
        : GeneratedMessage<TRespRemarkInfo, TRespRemarkInfo.Builder>, ProtoInterface
    {
        /// <summary>
        /// This message has no fields and no Fields override, so the reply carries nothing beyond
        /// its type; TRespStepData and TRespSetStepDBC have the same shape.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<TRespRemarkInfo, Builder>
        {
        }
    }

    /// <summary>Reply RESP_SEND_STEP.</summary>
    public sealed class TRespStepData
        : GeneratedMessage<TRespStepData, TRespStepData.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TRespStepData, Builder>
        {
        }
    }

    /// <summary>
    /// Reply with no fields, like TRespStepData.
    /// </summary>
    public sealed class TRespSetStepDBC
        : GeneratedMessage<TRespSetStepDBC, TRespSetStepDBC.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TRespSetStepDBC, Builder>
        {
        }
    }

    /// <summary>
    /// Reply carrying only the test ID (field 1) that the start got.
    /// </summary>
    public sealed class TRespStart
        : GeneratedMessage<TRespStart, TRespStart.Builder>, ProtoInterface
    {
        private uint _testId;

        /// <summary>Test ID the start got.</summary>
        public uint TestId => _testId;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _testId);
        }

        public sealed class Builder : GeneratedBuilder<TRespStart, Builder>
        {
            /// <summary>
            /// Writes field 1 and returns the builder for chaining.
            /// </summary>
            public Builder SetTestId(uint value)
            {
                return Set(1, ref Edit()._testId, value);
            }
        }
    }

    /// <summary>
    /// Same layout as TRespStart: only field 1, the test ID.
    /// </summary>
    public sealed class TRespStartConfirm
        : GeneratedMessage<TRespStartConfirm, TRespStartConfirm.Builder>, ProtoInterface
    {
        private uint _testId;

        /// <summary>Test ID of the started channels.</summary>
        public uint TestId => _testId;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _testId);
        }

        public sealed class Builder : GeneratedBuilder<TRespStartConfirm, Builder>
        {
            /// <summary>
            /// Writes field 1, matching the number in Fields, and returns the builder.
            /// </summary>
            public Builder SetTestId(uint value)
            {
                return Set(1, ref Edit()._testId, value);
            }
        }
    }
}
