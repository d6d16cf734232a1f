/*
 * Maps message types to lists of registered callbacks and dispatches a received object to every
 * callback registered for its exact runtime type. The shorter RegisterObject overloads fill in a
 * null Control and callAsync = true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AsyncSocket
{
    class ObjedrabeLioer
    {
        private Dictionary<Type, List<MessageHandleAbs>> registeredCallbacks = new Dictionary<Type, List<MessageHandleAbs>>();

        public void RegisterObject<T>(OnReceiveMessageDel<T> del)
        {
            RegisterObject<T>(del, true);
        }

        public void RegisterObject<T>(OnReceiveMessageDel<T> del, bool callAsync)
        {
            RegisterObject<T>((Control)null, del, callAsync);
        }

        public void RegisterObject<T>(Control invokeControl, OnReceiveMessageDel<T> del, bool callAsync)
        {
            Type type = typeof(T);
            List<MessageHandleAbs> callbacks;
            if (!registeredCallbacks.ContainsKey(type))
            {
                callbacks = new List<MessageHandleAbs>();
                this.registeredCallbacks.Add(type, callbacks);
            }
            else
            {
                callbacks = registeredCallbacks[type];
            }
            // Registering the same delegate twice adds it twice, and it is then called twice per
            // dispatch.
            callbacks.Add(new MessageHandle<T>(invokeControl, del, callAsync));
        }

        public void DispatchObject(SocketConnection sockconn, object obj, PacketHeader header, byte[] data)
        {
            // Lookup uses the exact runtime type, so an object of a derived type does not reach
            // callbacks registered for its base type.
            Type type = obj.GetType();
            if (registeredCallbacks.ContainsKey(type))
            {
                List<MessageHandleAbs> callbacks = registeredCallbacks[type];
                foreach (MessageHandleAbs callback in callbacks)
                {
                    // Each callback's exception is swallowed, so one failing callback does not
                    // stop the remaining ones, which run in registration order.
                    try
                    {
                        callback.Call(sockconn, obj, header, data);
                    }
                    catch (Exception)
                    { 
                        
                    }
                }
            }
        }
    }
}
