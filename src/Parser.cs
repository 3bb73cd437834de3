using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace CockFighter
{
    /// <summary>
    /// Marks a member that <see cref="Parser"/> leaves out of the wire form (default mode and mode 0).
    /// Mode -1 (the save file and deep clones) keeps it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ParserIgnoreAttribute : Attribute
    {
    }

    /// <summary>
    /// The game's serializer for the wire (NetMsg payloads, server DB columns) and the save file.
    ///
    /// Format: JSON. Members are the public instance fields and the public get/set properties
    /// (fields only for UnityEngine value types such as Color32/Vector3); engine objects
    /// (GameObject, Sprite...) and delegates are never written. Members are written most-derived
    /// type first, base type last, each type in declaration order — so a GlobalMessage always ends with
    /// (..., gmType, status, messageDate) and FindeType(s, -3, 1) reads its gmType.
    /// Enums are numbers, DateTime is ISO 8601 (round-trip kind).
    /// The text never holds the separators the messages are joined with ('▲' '▼' '►' '┼' '╫' '┬' '▄' '|'):
    /// every non-ASCII character and '|' is written as a \uXXXX escape.
    ///
    /// Modes: no mode and mode 0 are the wire form: [ParserIgnore] members are left out.
    /// Mode -1 is the full form (save file, deep clones): [ParserIgnore] members are kept.
    /// A GlobalMessage held inside another value (a List&lt;GlobalMessage&gt;, a GlobalMessage field) is
    /// written as a JSON string holding its own Parse(message, 0) text, so a parsed List&lt;GlobalMessage&gt;
    /// reads back as List&lt;string&gt; (one message per string), and reads back as List&lt;GlobalMessage&gt;
    /// with each message as the subclass its gmType names.
    /// DeParse of an empty/null string gives an empty collection for collection types, default otherwise.
    /// </summary>
    public static class Parser
    {
        /// <summary>
        /// Any mode other than MODE_FULL is treated as the wire form, so for example mode 1 behaves
        /// like mode 0.
        /// </summary>
        public const int MODE_WIRE = 0;
        public const int MODE_FULL = -1;

        /// <summary>
        /// Each resolver caches its contracts, so the member list for each type and mode is built
        /// only once and then shared.
        /// </summary>
        static readonly ParserContractResolver _wireResolver = new ParserContractResolver(false);
        static readonly ParserContractResolver _fullResolver = new ParserContractResolver(true);

        static readonly JsonSerializerSettings _wireSettings = CreateSettings(_wireResolver);
        static readonly JsonSerializerSettings _fullSettings = CreateSettings(_fullResolver);

        /// <summary>
        /// Replace makes collections start fresh instead of adding to what a constructor already
        /// filled. None for dates keeps date-like strings as strings. TypeNameHandling None writes
        /// no type names, so a subclass is picked only by gmType. Unknown members in the text are
        /// skipped, and a member that points back to an object already being written is left out
        /// instead of throwing.
        /// </summary>
        static JsonSerializerSettings CreateSettings(IContractResolver resolver)
        {
            return new JsonSerializerSettings
            {
                ContractResolver = resolver,
                StringEscapeHandling = StringEscapeHandling.EscapeNonAscii,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                DateParseHandling = DateParseHandling.None,
                DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
                FloatParseHandling = FloatParseHandling.Double,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Include,
                TypeNameHandling = TypeNameHandling.None,
                Formatting = Formatting.None
            };
        }

        static JsonSerializerSettings GetSettings(int mode)
        {
            return mode == MODE_FULL ? _fullSettings : _wireSettings;
        }

        #region Parse

        public static string Parse<T>(T obj)
        {
            return Parse<T>(obj, MODE_WIRE);
        }

        /// <summary>
        /// Writes the runtime type, so a subclass held in a base-typed variable still writes its
        /// own members. A null obj writes "null", which DeParse reads back as the empty value.
        /// </summary>
        public static string Parse<T>(T obj, int mode)
        {
            object value = obj;
            Type type = value != null ? value.GetType() : typeof(T);
            string json = JsonConvert.SerializeObject(value, type, GetSettings(mode));

            // '|' is a message separator; JSON text has it only inside strings, where \u007c is the same character.
            return json.Replace("|", "\\u007c");
        }

        #endregion

        #region DeParse

        public static T DeParse<T>(string s)
        {
            return DeParse<T>(s, MODE_WIRE);
        }

        public static T DeParse<T>(string s, int mode)
        {
            return (T)DeParse(typeof(T), s, mode);
        }

        /// <summary>
        /// Blank text, the text "null", and unreadable text give different results: the first two
        /// go through EmptyValue, while unreadable text falls into the catch below.
        /// </summary>
        internal static object DeParse(Type type, string s, int mode)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return EmptyValue(type);
            }

            try
            {
                Type target = type;

                // A message read through its base type comes back as the subclass its gmType names.
                if (typeof(GlobalMessage).IsAssignableFrom(type))
                {
                    // The subclass is used only when it fits the requested type; otherwise the
                    // requested type is kept.
                    Type concrete = GetGlobalMessageClass(s);
                    if (concrete != null && type.IsAssignableFrom(concrete))
                    {
                        target = concrete;
                    }
                }

                object result = JsonConvert.DeserializeObject(s, target, GetSettings(mode));

                if (result == null)
                {
                    return EmptyValue(type);
                }
                return result;
            }
            catch (JsonException e)
            {
                // For example, DeParse<string>("abc") gives "abc" back, because abc is not JSON.
                if (type == typeof(string))
                {
                    // Not JSON text: a plain string was passed.
                    return s;
                }

                // Only JsonException is caught; any other exception reaches the caller. Here a
                // reference type gives null, so unreadable text for a list gives null, not an
                // empty list.
                Console.Error.WriteLine("Parser.DeParse<" + type.Name + ">: " + e.Message);
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
        }

        /// <summary>
        /// string gives null, an array gives a zero-length array of the same rank, a concrete
        /// collection with a parameterless constructor gives a new empty one, and a list or
        /// dictionary interface gives List&lt;&gt; or Dictionary&lt;&gt;.
        /// </summary>
        static object EmptyValue(Type type)
        {
            if (type == typeof(string))
            {
                return null;
            }
            if (type.IsArray)
            {
                // new int[rank] is all zeros, so for example int[,] gives a 0×0 array.
                return Array.CreateInstance(type.GetElementType(), new int[type.GetArrayRank()]);
            }
            if (typeof(IEnumerable).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface
                && type.GetConstructor(Type.EmptyTypes) != null)
            {
                return Activator.CreateInstance(type);
            }
            if (type.IsInterface && type.IsGenericType)
            {
                Type def = type.GetGenericTypeDefinition();
                Type[] args = type.GetGenericArguments();
                if (def == typeof(IList<>) || def == typeof(ICollection<>) || def == typeof(IEnumerable<>)
                    || def == typeof(IReadOnlyList<>) || def == typeof(IReadOnlyCollection<>))
                {
                    return Activator.CreateInstance(typeof(List<>).MakeGenericType(args));
                }
                if (def == typeof(IDictionary<,>) || def == typeof(IReadOnlyDictionary<,>))
                {
                    return Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(args));
                }
            }
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        #endregion

        #region FindeType

        /// <summary>
        /// Reads an enum value out of a parsed object without knowing its class: the value of the member
        /// at position <paramref name="offset"/> (counted from the end when negative) of the JSON object
        /// (or array), over <paramref name="count"/> members (their texts joined). FindeType(s, -3, 1) on a
        /// parsed GlobalMessage is its gmType.
        /// </summary>
        public static TEnum FindeType<TEnum>(string s, int offset, int count)
        {
            // A count of zero or less gives default(TEnum) without reading the text.
            if (string.IsNullOrWhiteSpace(s) || count <= 0)
            {
                return default(TEnum);
            }

            try
            {
                JToken root = ParseEmbedded(s);

                List<JToken> values;
                if (root is JObject)
                {
                    // Property order is the order Parse wrote the members in, which is why
                    // negative offsets count from the end.
                    values = ((JObject)root).Properties().Select(p => p.Value).ToList();
                }
                else if (root is JArray)
                {
                    values = ((JArray)root).ToList();
                }
                else
                {
                    values = new List<JToken> { root };
                }

                // For example, with 10 values and offset -3, the index is 7; index + count must
                // not exceed 10.
                int index = offset < 0 ? values.Count + offset : offset;
                if (index < 0 || index + count > values.Count)
                {
                    return default(TEnum);
                }

                // A Nullable<TEnum> is read as its underlying enum; the boxed value still casts
                // back to the nullable type.
                Type enumType = Nullable.GetUnderlyingType(typeof(TEnum)) ?? typeof(TEnum);

                if (count == 1)
                {
                    return (TEnum)ToEnum(enumType, values[index]);
                }

                // The texts are joined without a separator: string values as they are, others as
                // compact JSON. For example, the values 1 and 2 become "12", which Enum.Parse
                // reads as the number 12.
                StringBuilder text = new StringBuilder();
                for (int i = index; i < index + count; i++)
                {
                    text.Append(values[i].Type == JTokenType.String ? (string)values[i] : values[i].ToString(Formatting.None));
                }
                return (TEnum)ToEnum(enumType, new JValue(text.ToString()));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Parser.FindeType<" + typeof(TEnum).Name + ">: " + e.Message);
                return default(TEnum);
            }
        }

        // JSON text, or a message embedded as a JSON string.
        static JToken ParseEmbedded(string s)
        {
            JToken token = JToken.Parse(s);
            // Only one level is unwrapped: a JSON string is parsed a second time as JSON text.
            return token.Type == JTokenType.String ? JToken.Parse((string)token) : token;
        }

        /// <summary>
        /// Integers convert with Enum.ToObject even when no enum member has that value. Strings are
        /// trimmed and matched without regard to case.
        /// </summary>
        static object ToEnum(Type enumType, JToken token)
        {
            if (!enumType.IsEnum)
            {
                return token.ToObject(enumType);
            }
            if (token.Type == JTokenType.Integer)
            {
                return Enum.ToObject(enumType, token.Value<long>());
            }
            return Enum.Parse(enumType, ((string)token).Trim(), true);
        }

        #endregion

        #region GlobalMessage classes

        /// <summary>The class a GlobalMessage of this type is (as the client and server read them).</summary>
        public static Type GetGlobalMessageClass(Enumerators.GlobalMessageType type)
        {
            // SYSTEM and SYSTEM_NOTIFICATION share one class, as do the two result types. Any
            // other value maps to the base GlobalMessage.
            switch (type)
            {
                case Enumerators.GlobalMessageType.SYSTEM:
                case Enumerators.GlobalMessageType.SYSTEM_NOTIFICATION:
                    return typeof(SystemNotificationMessage);
                case Enumerators.GlobalMessageType.CHALENGE_INVITE:
                    return typeof(GlobalInviteMessage);
                case Enumerators.GlobalMessageType.CHALENGE_RESULT:
                case Enumerators.GlobalMessageType.COLONY_TITLE_FIGHT_RESULT:
                    return typeof(GlobalInviteResult);
                case Enumerators.GlobalMessageType.TURNAMENT_ROUND_RESULT:
                    return typeof(TurnamentRoundResult);
                case Enumerators.GlobalMessageType.SHARE_FIGHT_PROGRAM:
                    return typeof(ShareFightProgramMessage);
                case Enumerators.GlobalMessageType.FRIENDSHIP_REQUEST:
                    return typeof(InviteFriendRequest);
                case Enumerators.GlobalMessageType.DIRECT_MESSAGE:
                    return typeof(GlobalDirectMessage);
                case Enumerators.GlobalMessageType.TOURNAMENT_WAGER_RESULT:
                    return typeof(TournamentWagerResultMessage);
                default:
                    return typeof(GlobalMessage);
            }
        }

        /// <summary>
        /// Returns null when the text is not an object, has no gmType, or cannot be read, so the
        /// caller keeps the requested type.
        /// </summary>
        static Type GetGlobalMessageClass(string s)
        {
            try
            {
                JObject obj = ParseEmbedded(s) as JObject;
                if (obj == null)
                {
                    return null;
                }
                JToken gmType = obj["gmType"];
                if (gmType == null)
                {
                    return null;
                }
                return GetGlobalMessageClass((Enumerators.GlobalMessageType)ToEnum(typeof(Enumerators.GlobalMessageType), gmType));
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region Contracts

        /// <summary>Writes a GlobalMessage held inside another value as a string of its own parsed text.</summary>
        class EmbeddedGlobalMessageConverter : JsonConverter
        {
            /// <summary>
            /// Embedded messages use the same mode as the outer value, so full-form clones keep
            /// [ParserIgnore] members inside lists too.
            /// </summary>
            readonly int _mode;

            public EmbeddedGlobalMessageConverter(int mode)
            {
                _mode = mode;
            }

            public override bool CanConvert(Type objectType)
            {
                return typeof(GlobalMessage).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (value == null)
                {
                    writer.WriteNull();
                    return;
                }
                // Parse<object> writes the message's runtime type, so subclass members are kept
                // inside the string.
                writer.WriteValue(Parse<object>(value, _mode));
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }

                string text;
                // Accepts both the written form, a string of JSON text, and a message written
                // inline as an object.
                if (reader.TokenType == JsonToken.String)
                {
                    text = (string)reader.Value;
                }
                else
                {
                    text = JToken.Load(reader).ToString(Formatting.None);
                }
                // Goes through DeParse, so each element becomes the subclass its gmType names.
                return DeParse(objectType, text, _mode);
            }
        }

        class ParserContractResolver : DefaultContractResolver
        {
            readonly bool _keepIgnored;
            readonly EmbeddedGlobalMessageConverter _messageConverter;

            public ParserContractResolver(bool keepIgnored)
            {
                _keepIgnored = keepIgnored;
                // [Serializable] and ISerializable types are still written through the member list
                // below instead of Json.NET's own handling for them.
                IgnoreSerializableInterface = true;
                IgnoreSerializableAttribute = true;
                _messageConverter = new EmbeddedGlobalMessageConverter(keepIgnored ? MODE_FULL : MODE_WIRE);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);

                // Classes without a parameterless constructor are made blank and filled from the text.
                if (!objectType.IsValueType && !objectType.IsAbstract && !objectType.IsInterface
                    && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    // Constructors and field initializers do not run here, so any member missing
                    // from the text stays zero or null.
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                    // Clearing the override creator and its parameters stops Json.NET from
                    // choosing a constructor with parameters and matching them by name.
                    contract.DefaultCreatorNonPublic = false;
                    contract.OverrideCreator = null;
                    contract.CreatorParameters.Clear();
                }
                return contract;
            }

            protected override JsonArrayContract CreateArrayContract(Type objectType)
            {
                JsonArrayContract contract = base.CreateArrayContract(objectType);
                if (contract.CollectionItemType != null && typeof(GlobalMessage).IsAssignableFrom(contract.CollectionItemType))
                {
                    contract.ItemConverter = _messageConverter;
                }
                return contract;
            }

            protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
            {
                JsonDictionaryContract contract = base.CreateDictionaryContract(objectType);
                if (contract.DictionaryValueType != null && typeof(GlobalMessage).IsAssignableFrom(contract.DictionaryValueType))
                {
                    contract.ItemConverter = _messageConverter;
                }
                return contract;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                List<JsonProperty> properties = new List<JsonProperty>();
                HashSet<string> names = new HashSet<string>();

                foreach (MemberInfo member in GetParserMembers(type))
                {
                    // The first name seen wins, and members are listed most-derived type first.
                    if (!names.Add(member.Name))
                    {
                        // Hidden by a member of the same name in a derived class.
                        continue;
                    }

                    JsonProperty property = CreateProperty(member, memberSerialization);
                    // Forced on, so only [ParserIgnore] can leave a member out; [JsonIgnore] has
                    // no effect here.
                    property.Ignored = false;
                    property.Readable = true;
                    // Private setters count as writable, so reading fills those properties too.
                    property.Writable = member is FieldInfo ? !((FieldInfo)member).IsInitOnly : ((PropertyInfo)member).GetSetMethod(true) != null;

                    Type memberType = member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
                    if (typeof(GlobalMessage).IsAssignableFrom(memberType))
                    {
                        property.Converter = _messageConverter;
                    }

                    properties.Add(property);
                }

                return properties;
            }

            IEnumerable<MemberInfo> GetParserMembers(Type type)
            {
                // Most-derived type first, base type last.
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
                    // For UnityEngine types, only public fields are written.
                    bool fieldsOnly = t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);

                    List<MemberInfo> declared = new List<MemberInfo>();

                    foreach (FieldInfo field in t.GetFields(flags))
                    {
                        // Readonly fields, constants and [NonSerialized] fields are never written.
                        if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
                        {
                            continue;
                        }
                        if (!IsDataType(field.FieldType) || IsIgnored(field))
                        {
                            continue;
                        }
                        declared.Add(field);
                    }

                    if (!fieldsOnly)
                    {
                        foreach (PropertyInfo property in t.GetProperties(flags))
                        {
                            if (property.GetIndexParameters().Length != 0)
                            {
                                continue;
                            }
                            // The getter must be public, but the setter may be private.
                            MethodInfo getter = property.GetGetMethod(false);
                            MethodInfo setter = property.GetSetMethod(true);
                            if (getter == null || setter == null || getter.IsStatic)
                            {
                                continue;
                            }
                            if (!IsDataType(property.PropertyType) || IsIgnored(property))
                            {
                                continue;
                            }
                            declared.Add(property);
                        }
                    }

                    // Metadata tokens put every field before every property of the same type;
                    // within each group, the order follows the tokens.
                    declared.Sort((a, b) => a.MetadataToken.CompareTo(b.MetadataToken));

                    foreach (MemberInfo member in declared)
                    {
                        yield return member;
                    }
                }
            }

            bool IsIgnored(MemberInfo member)
            {
                // In mode -1 this is always false, so [ParserIgnore] members are kept.
                return !_keepIgnored && member.IsDefined(typeof(ParserIgnoreAttribute), true);
            }

            static bool IsDataType(Type type)
            {
                if (typeof(Delegate).IsAssignableFrom(type))
                {
                    return false;
                }
                if (type == typeof(IntPtr) || type == typeof(Type) || typeof(MemberInfo).IsAssignableFrom(type))
                {
                    return false;
                }
                // Engine objects (GameObject, Sprite, Transform, Animator...) are not data.
                for (Type t = type; t != null; t = t.BaseType)
                {
                    // Compared by name, so this file needs no reference to the UnityEngine
                    // assembly.
                    if (t.FullName == "UnityEngine.Object")
                    {
                        return false;
                    }
                }
                if (type.IsArray)
                {
                    // Only arrays are unwrapped, so GameObject[] is skipped while List<GameObject>
                    // counts as data.
                    return IsDataType(type.GetElementType());
                }
                return true;
            }
        }

        #endregion
    }
}
