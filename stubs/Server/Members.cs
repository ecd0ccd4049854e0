// Part of the stand-in server: reads and writes packets' and messages' members by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Google.ProtocolBuffers;

namespace StandInServer
{
    /// <summary>
    /// Copies same-named members from a request to its reply: the public properties of packets,
    /// and the fields of messages through their builders (SetX / X setter / AddX / AddRangeX /
    /// XList).
    /// </summary>
    internal static class Members
    {
        /// <summary>
        /// Members that belong to one frame and never pass from request to reply.
        /// </summary>
        /// <summary>
        /// The statics a message class inherits (CreateBuilder, ParseFrom).
        /// </summary>
        private const BindingFlags Statics = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        private static readonly HashSet<string> Skip = new HashSet<string>
        {
            "Code", "CmdEx", "Result", "ResultEx", "ResultStr", "Proto", "ProtoBuf", "SubIndex", "SubFlagg", "SerializedSize",
        };

        /// <summary>
        /// The readable members of a packet or message into values; with onlySet, a member that holds
        /// its type's default does not replace a value already there.
        /// </summary>
        public static void Read(object source, Dictionary<string, object> values, bool onlySet)
        {
            BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            if (source is IMessage)
            {
                flags |= BindingFlags.DeclaredOnly;
            }
            foreach (PropertyInfo p in source.GetType().GetProperties(flags))
            {
                bool presence = source is IMessage && IsPresence(source.GetType(), p.Name);
                if (Skip.Contains(p.Name) || p.GetIndexParameters().Length > 0 || presence)
                {
                    continue;
                }
                object value = p.GetValue(source);
                if (value == null || (onlySet && values.ContainsKey(p.Name) && IsDefault(value)))
                {
                    continue;
                }
                values[p.Name] = value;
            }
        }

        /// <summary>
        /// True for HasX of a field X and XCount of a list XList; a field so named without them
        /// (BlockCount of a file block) is data.
        /// </summary>
        private static bool IsPresence(Type t, string name)
        {
            BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            if (name.StartsWith("Has") && t.GetProperty(name.Substring(3), flags) != null)
            {
                return true;
            }
            return name.EndsWith("Count") && t.GetProperty(name.Substring(0, name.Length - 5) + "List", flags) != null;
        }

        private static bool IsDefault(object value)
        {
            Type t = value.GetType();
            return t.IsValueType && value.Equals(Activator.CreateInstance(t));
        }

        /// <summary>
        /// Sets every settable property of the packet that has a value of that name.
        /// </summary>
        public static void Write(object target, Dictionary<string, object> values)
        {
            foreach (PropertyInfo p in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                object value;
                if (Skip.Contains(p.Name) || !p.CanWrite || p.GetIndexParameters().Length > 0 || !values.TryGetValue(p.Name, out value)
                    || !TryConvert(value, p.PropertyType, out value))
                {
                    continue;
                }
                p.SetValue(target, value);
            }
        }

        /// <summary>
        /// A message of the type with every field whose name has a value; null for no type.
        /// </summary>
        public static IMessage Build(Type messageType, Dictionary<string, object> values)
        {
            if (messageType == null)
            {
                return null;
            }
            object builder = messageType.GetMethod("CreateBuilder", Statics).Invoke(null, null);
            foreach (KeyValuePair<string, object> pair in values)
            {
                Fill(builder, pair.Key, pair.Value);
            }
            return (IMessage)builder.GetType().GetMethod("Build").Invoke(builder, null);
        }

        /// <summary>
        /// Parses a message of the type (its static ParseFrom).
        /// </summary>
        public static IMessage Parse(Type messageType, byte[] data)
        {
            MethodInfo parse = messageType.GetMethod("ParseFrom", Statics, null, new[] { typeof(byte[]) }, null);
            return (IMessage)parse.Invoke(null, new object[] { data ?? new byte[0] });
        }

        private static void Fill(object builder, string name, object value)
        {
            Type b = builder.GetType();
            if (name.EndsWith("List") && value is IEnumerable items && !(value is string))
            {
                string field = name.Substring(0, name.Length - 4);
                MethodInfo add = b.GetMethod("Add" + field);
                PropertyInfo list = b.GetProperty(name);
                foreach (object item in items)
                {
                    if (add != null && add.GetParameters().Length == 1 && TryConvert(item, add.GetParameters()[0].ParameterType, out object one))
                    {
                        add.Invoke(builder, new[] { one });
                    }
                    else if (list != null && list.PropertyType.IsGenericType && TryConvert(item, list.PropertyType.GetGenericArguments()[0], out one))
                    {
                        ((IList)list.GetValue(builder)).Add(one);
                    }
                }
                return;
            }
            MethodInfo set = b.GetMethods().FirstOrDefault(m => m.Name == "Set" + name && m.GetParameters().Length == 1);
            PropertyInfo prop = b.GetProperty(name);
            object converted;
            if (set != null && TryConvert(value, set.GetParameters()[0].ParameterType, out converted))
            {
                set.Invoke(builder, new[] { converted });
            }
            else if (prop != null && prop.CanWrite && TryConvert(value, prop.PropertyType, out converted))
            {
                prop.SetValue(builder, converted);
            }
        }

        /// <summary>
        /// The value as the type: as it is, a number of another size, an enum by its number,
        /// bytes as ByteString and back, four bytes as a uint, or a message as a message of
        /// another type with the same-named fields.
        /// </summary>
        public static bool TryConvert(object value, Type to, out object result)
        {
            result = null;
            if (value == null)
            {
                return false;
            }
            if (to.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }
            try
            {
                if (to == typeof(ByteString) && value is byte[] bytes)
                {
                    result = ByteString.CopyFrom(bytes);
                }
                else if (to == typeof(byte[]) && value is ByteString text)
                {
                    result = text.ToByteArray();
                }
                else if (to == typeof(uint) && value is byte[] word && word.Length == 4)
                {
                    result = BitConverter.ToUInt32(word, 0);
                }
                else if (typeof(IMessage).IsAssignableFrom(to) && value is IMessage message)
                {
                    Dictionary<string, object> fields = new Dictionary<string, object>();
                    Read(message, fields, false);
                    result = Build(to, fields);
                }
                else if (to.IsEnum && (value is IConvertible || value.GetType().IsEnum))
                {
                    result = Enum.ToObject(to, Convert.ChangeType(value, Enum.GetUnderlyingType(to)));
                }
                else if (to.IsPrimitive && value is IConvertible)
                {
                    object number = value.GetType().IsEnum ? Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())) : value;
                    result = Convert.ChangeType(number, to);
                }
                return result != null;
            }
            catch (Exception)
            {
                // A value that does not fit the type (e.g. -1 as a uint) is left out.
                return false;
            }
        }
    }
}
