using System.Collections.Generic;

namespace AsyncSocket
{
    /// <summary>
    /// Two-way map between the pairs it holds; a lookup of an absent key gives null.
    /// </summary>
    public class PairHash<A, B> where A : class where B : class
    {
        Dictionary<A, B> forward = new Dictionary<A, B>();
        Dictionary<B, A> backward = new Dictionary<B, A>();

        public void Add(A a, B b)
        {
            lock (this)
            {
                forward[a] = b;
                backward[b] = a;
            }
        }

        public B Get(A a)
        {
            lock (this)
            {
                B b;
                return forward.TryGetValue(a, out b) ? b : null;
            }
        }

        public A Get(B b)
        {
            lock (this)
            {
                A a;
                return backward.TryGetValue(b, out a) ? a : null;
            }
        }

        public void Remove(B b)
        {
            lock (this)
            {
                A a;
                if (backward.TryGetValue(b, out a))
                    forward.Remove(a);
                backward.Remove(b);
            }
        }

        public void Clear()
        {
            lock (this)
            {
                forward.Clear();
                backward.Clear();
            }
        }
    }

    /// <summary>
    /// Named only by the connect/disconnect delegates of TCPSocket.cs, which nothing raises.
    /// </summary>
    public class SocketClient
    {
    }
}
