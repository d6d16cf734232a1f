/*
 * Relays bytes in both directions between an existing socket and a new outbound TCP connection to
 * dest. The constructor subscribes to the incoming socket, then starts a connect with a 3-second
 * timeout. Data that arrives before the connection succeeds stays in the incoming socket's
 * ReceiveStream and is forwarded once the connect attempt succeeds. Each chunk is passed to
 * connectionHandler before it is forwarded. A close on either side, or a failed connect, closes
 * both sockets.
 */
using System;
using System.Net.Sockets;
using System.Net;
using AsyncSocket;

namespace AsyncSocket4.Proxy
{
    internal class TCPProxyConnection
    {
        TCPAsyncSocket ToSocket;
        IProxyConnectionHandler connectionHandler;

        public TCPAsyncSocket FromSocket{get; private set;}

        public TCPProxyConnection(TCPAsyncSocket fromSocket, IPEndPoint dest, IProxyConnectionHandler connectionHandler)
        {
            this.connectionHandler = connectionHandler;
            FromSocket = fromSocket;
            FromSocket.OnClose += new Action<TCPAsyncSocket,string>(FromSocket_OnClose);
            FromSocket.OnReceiveData += new OnAsyncSocketEventDel(FromSocket_OnReceiveData);

            ToSocket = new TCPAsyncSocket(10000, new LinkedListStream());
            ToSocket.OnConnectAttempt+=new OnAsyncSocketEventDel(ToSocket_OnConnectAttempt);
            ToSocket.OnClose+=new Action<TCPAsyncSocket,string>(ToSocket_OnClose);
            ToSocket.OnReceiveData+=new OnAsyncSocketEventDel(ToSocket_OnReceiveData);

            ToSocket.ConnectAsync(dest.Address, dest.Port, TimeSpan.FromSeconds(3));
        }

        /// <summary>
        /// Reads as many bytes as the receive stream reports as its length, taking everything
        /// buffered so far in one array.
        /// </summary>
        private byte[] GetData(TCPAsyncSocket socket)
        {
            byte[] data = new byte[socket.ReceiveStream.Length];
            socket.ReceiveStream.Read(data, 0, data.Length);
            return data;
        }

        void FromSocket_OnReceiveData(TCPAsyncSocket asyncSocket)
        {
            if(ToSocket.Connected)
            {
                byte[] data = GetData(FromSocket);
                connectionHandler.OnSendData(data);
                ToSocket.SendAsync(data);
            }
            else
            {
                //keep receive data buffered until connection is made
            }
        }
        void ToSocket_OnReceiveData(TCPAsyncSocket asyncSocket)
        {
            // If the incoming side is no longer connected, the data is not read and stays in
            // ToSocket's stream.
            if(FromSocket.Connected)
            {
                byte[] data = GetData(ToSocket);
                connectionHandler.OnReceiveData(data);
                FromSocket.SendAsync(data);
            }
        }
        void FromSocket_OnClose(TCPAsyncSocket arg1, string arg2)
        {
            CloseConnection();
        }
        void ToSocket_OnClose(TCPAsyncSocket arg1, string arg2)
        {
            CloseConnection();
        }

        /// <summary>
        /// Runs when the connect attempt finishes; failure closes both sides, and success flushes
        /// any data that piled up in FromSocket while connecting.
        /// </summary>
        void ToSocket_OnConnectAttempt(TCPAsyncSocket asyncSocket)
        {
            if(!ToSocket.Connected)
            {
                CloseConnection();
            }
            else if(FromSocket.ReceiveStream.Length > 0)
            {
                FromSocket_OnReceiveData(FromSocket);
            }
        }

        /// <summary>
        /// Each close is wrapped separately so that an exception from the first still lets the
        /// second socket close.
        /// </summary>
        private void CloseConnection()
        {
            try
            {
                ToSocket.Close("");
            }
            catch (Exception exc)
            {
            }

            try
            {
                FromSocket.Close("");
            }
            catch (Exception exc)
            {
                
            }
        }
    }
}
