// Stand-in for the protobuf 2.x runtime (protobuf-csharp-port), which no registry serves; the wire
// format is handed on to the served Google.Protobuf package.
using System;
using System.Collections.Generic;
using Google.ProtocolBuffers.Collections;

namespace Google.ProtocolBuffers
{
    /// <summary>
    /// Base of every message's nested Builder: it holds the message being built, copying it
    /// before the first change when it is shared with a built message, so built messages never
    /// change. See <see cref="GeneratedMessage{TMessage, TBuilder}"/> for how a Builder is written.
    /// </summary>
    public abstract class GeneratedBuilder<TMessage, TBuilder>
        where TMessage : GeneratedMessage<TMessage, TBuilder>, new()
        where TBuilder : GeneratedBuilder<TMessage, TBuilder>, new()
    {
        // Null until the first change of a builder that did not start from a message.
        private TMessage _message;
        // True while _message is a built message that this builder must not change.
        private bool _shared;

        internal void StartFrom(TMessage message)
        {
            _message = message;
            _shared = true;
        }

        /// <summary>
        /// The message as built so far, for reading only.
        /// </summary>
        protected TMessage Peek()
        {
            return _message ?? GeneratedMessage<TMessage, TBuilder>.DefaultInstance;
        }

        /// <summary>
        /// The message as built so far, to change; a setter passes one of its fields to
        /// <see cref="Set{T}"/> or one of its lists to <see cref="Add{T}"/>.
        /// </summary>
        protected TMessage Edit()
        {
            if (_message == null)
            {
                _message = new TMessage();
            }
            else if (_shared)
            {
                _message = _message.Copy();
            }
            _shared = false;
            return _message;
        }

        /// <summary>
        /// Stores value in slot (a field of <c>Edit()</c>) and marks the field number present.
        /// Null is refused.
        /// </summary>
        protected TBuilder Set<T>(int field, ref T slot, T value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            slot = value;
            _message.SetPresent(field);
            return (TBuilder)this;
        }

        /// <summary>
        /// Appends value to a repeated field of <c>Edit()</c>.
        /// </summary>
        protected TBuilder Add<T>(PopsicleList<T> list, T value)
        {
            list.Add(value);
            return (TBuilder)this;
        }

        /// <summary>
        /// Appends values to a repeated field of <c>Edit()</c>.
        /// </summary>
        protected TBuilder AddRange<T>(PopsicleList<T> list, IEnumerable<T> values)
        {
            list.Add(values);
            return (TBuilder)this;
        }

        /// <summary>
        /// The built message; the builder can go on, and later changes go to a copy.
        /// </summary>
        public TMessage Build()
        {
            if (_message == null)
            {
                return GeneratedMessage<TMessage, TBuilder>.DefaultInstance;
            }
            _message.Freeze();
            _shared = true;
            return _message;
        }
    }
}
