/*
 * Maps message types to 16-bit IDs and back through a two-way dictionary, with one ID per type.
 * AddType rejects a type or ID that is already registered, so a lookup in either direction gives a
 * single answer.
 */
using System;

namespace RTPProtocol.Protobuf
{
    public class TypeMap
    {
        private readonly BiDictionary<Type, ushort> map;

        public TypeMap()
        {
            map = new BiDictionary<Type, ushort>();
        }

        public void AddType(Type type, ushort id)
        {
            if (map.HasFirst(type))
            {
                throw new ArgumentException(type + " was already present");
            }

            if (map.HasSecond(id))
            {
                throw new ArgumentException(id + " is already mapped to " + map.GetBySecond(id));
            }

            map.Add(type, id);
        }

        public ushort GetIDFor(Type type)
        {
            return map[type];
        }

        public Type GetTypeFor(ushort id)
        {
            return map[id];
        }
    }
}
