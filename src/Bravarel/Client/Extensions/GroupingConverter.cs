/*
 * Lets Newtonsoft.Json read IGrouping values, which it cannot create on its own because the type
 * is an interface. ReadJson loads the whole JSON object, reads the key and element list through
 * the same serializer and wraps them in the private Grouping class. Writing is left to the
 * serializer's default handling.
 */
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Bravarel.Client.Extensions
{
    /// <summary>
    /// Reads an <see cref="IGrouping{TKey, TElement}"/> from a JSON object that holds the group's
    /// key and its elements: {"key": ..., "elements": [...]}.
    /// </summary>
    public class GroupingConverter : JsonConverter
    {
        /// <summary>
        /// False makes the serializer write groupings by its default handling, so WriteJson is
        /// never reached through it.
        /// </summary>
        public override bool CanWrite => false;

        /// <summary>
        /// Matches only the closed IGrouping interface type itself, not concrete classes that
        /// implement it.
        /// </summary>
        public override bool CanConvert(Type objectType) =>
            objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(IGrouping<,>);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var group = JObject.Load(reader);
            var types = objectType.GetGenericArguments();
            var listType = typeof(List<>).MakeGenericType(types[1]);
            // Property names match in any case; a missing key gives null and a missing elements
            // array gives an empty list.
            var key = group.GetValue("key", StringComparison.OrdinalIgnoreCase)?.ToObject(types[0], serializer);
            var elements = group.GetValue("elements", StringComparison.OrdinalIgnoreCase)?.ToObject(listType, serializer) ?? Activator.CreateInstance(listType);
            // types holds TKey then TElement, matching the order of Grouping's type parameters.
            return Activator.CreateInstance(typeof(Grouping<,>).MakeGenericType(types), key, elements);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
            throw new NotSupportedException();

        /// <summary>
        /// One group read back: its key and its elements in the order they came.
        /// </summary>
        private class Grouping<TKey, TElement> : IGrouping<TKey, TElement>
        {
            private readonly List<TElement> _elements;

            public Grouping(TKey key, List<TElement> elements)
            {
                Key = key;
                _elements = elements;
            }

            public TKey Key { get; }

            public IEnumerator<TElement> GetEnumerator() => _elements.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
