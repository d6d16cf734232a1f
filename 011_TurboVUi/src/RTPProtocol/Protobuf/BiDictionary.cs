using System.Collections.Generic;

namespace RTPProtocol.Protobuf
{
    /// <summary>
    /// A one-to-one map that looks up both ways. The two types must differ, so that each indexer
    /// knows its direction.
    /// </summary>
    public class BiDictionary<TFirst, TSecond>
    {
        private readonly Dictionary<TFirst, TSecond> byFirst = new Dictionary<TFirst, TSecond>();
        private readonly Dictionary<TSecond, TFirst> bySecond = new Dictionary<TSecond, TFirst>();

        public void Add(TFirst first, TSecond second)
        {
            byFirst.Add(first, second);
            bySecond.Add(second, first);
        }

        public bool HasFirst(TFirst first)
        {
            return byFirst.ContainsKey(first);
        }

        public bool HasSecond(TSecond second)
        {
            return bySecond.ContainsKey(second);
        }

        public TFirst GetBySecond(TSecond second)
        {
            return bySecond[second];
        }

        public TSecond this[TFirst first]
        {
            get { return byFirst[first]; }
        }

        public TFirst this[TSecond second]
        {
            get { return bySecond[second]; }
        }
    }
}
