using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

#if WINDOWS_PHONE
using Snippets.PocketConsoleNameSpace;
#endif

namespace Snippets
{
#if WINDOWS_PHONE
    using SocketAsyncEventArgs = Snippets.PocketConsoleNameSpace.SocketAsyncEventArgs2;
#endif

    public abstract class RemoteConsoleBase
    {
        Socket mainSocket;

        ManualResetEvent readDone = new ManualResetEvent(false);

        /// <summary>
        /// Called when the RemoteConsole receives a message.
        /// </summary>
        /// <param name="str">Received message.</param>
        public abstract void OnRemoteConsoleMessageReceived(string str);

        protected void baseInitialize(IPAddress ip, int port)
        {
        }

        void connectCallback(
            object sender,
            SocketAsyncEventArgs args
        )
        {
            Socket s = null;

            if (args.SocketError != SocketError.Success)
                return;

            try
            {
                s = (Socket)args.UserToken;

                mainSocket = s;

                send("Hello");

                while (true)
                {
                    string c = readData();

                    OnRemoteConsoleMessageReceived(c);
                }
            }
            catch (Exception)
            {
                if (s != null)
                    s.Close();

                OnDisconnect();
            }
        }

        public virtual void OnDisconnect()
        {
        }


        protected void send(string str)
        {
            byte[] messageBytes = cpp.stringToBytes(str);
            byte[] buffer = new byte[4 + messageBytes.Length];

            buffer[0] = (byte)messageBytes.Length;
            buffer[1] = (byte)(messageBytes.Length >> 8);
            buffer[2] = (byte)(messageBytes.Length >> 16);
            buffer[3] = (byte)(messageBytes.Length >> 24);

            Buffer.BlockCopy(messageBytes, 0, buffer, 4, messageBytes.Length);

            SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
            socketEventArg.SetBuffer(buffer, 0, buffer.Length);
            mainSocket.SendAsync(socketEventArg);
        }

        void OnReadCallback(object sender, SocketAsyncEventArgs args)
        {
            readDone.Set();
        }

        string readData()
        {
            byte[] header = new byte[4];
            SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();

            socketEventArg.SetBuffer(header, 0, 4);
            socketEventArg.Completed += OnReadCallback;

            readDone.Reset();
            if (mainSocket.ReceiveAsync(socketEventArg))
                readDone.WaitOne();

            if (socketEventArg.SocketError != SocketError.Success || socketEventArg.BytesTransferred < 4)
                throw new EndOfStreamException();

            int sz = BitConverter.ToInt32(header, 0);
            if (sz < 0)
                throw new InvalidDataException();

            MemoryStream data = new MemoryStream();
            byte[] chunk = new byte[Math.Min(sz, 4096)];
            int remaining = sz;

            while (remaining > 0)
            {
                socketEventArg = new SocketAsyncEventArgs();
                socketEventArg.SetBuffer(chunk, 0, Math.Min(remaining, chunk.Length));
                socketEventArg.Completed += OnReadCallback;

                readDone.Reset();
                if (mainSocket.ReceiveAsync(socketEventArg))
                    readDone.WaitOne();

                int received = socketEventArg.BytesTransferred;
                if (socketEventArg.SocketError != SocketError.Success || received <= 0)
                    throw new EndOfStreamException();

                data.Write(chunk, 0, received);
                remaining -= received;
            }

            return cpp.bytesToString(data.ToArray());
        }
    }
}
