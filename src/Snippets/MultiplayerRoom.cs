/*
 * Sends and receives UDP datagrams through a multicast group on one port, and buffers the incoming
 * ones for polling. joinRoom opens a sending client and a reading client bound to the port, joins
 * both to the group, then starts a receive chain on the thread pool. Each received datagram goes
 * into a queue that readMessageFromRoom drains oldest first, under the same lock. A send or
 * receive exception sets disconnected, and update, called each frame, rejoins once enough time has
 * passed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Snippets
{
    class MultiplayerRoom
    {
        /// <summary>
        /// Shared between the receive callback thread and readMessageFromRoom, so every access
        /// locks on this list; it holds at most 32 entries.
        /// </summary>
        List<byte[]> receivedMessages;

        UdpClient _clientWriter;
        UdpClient _clientReader;

        IPEndPoint localEndPoint;
        IPEndPoint remoteEndPoint;

        /// <summary>
        /// Becomes true only after joinRoom reaches its end; writes and reconnects are skipped
        /// until then.
        /// </summary>
        bool joined;
        /// <summary>
        /// Set by send or receive failures, possibly on a pool thread, and cleared by the next join
        /// that gets through.
        /// </summary>
        bool disconnected;
        float disconnectionTime;

        IPAddress multisourceAddress;
        int port;

        public MultiplayerRoom(
            int _port,
            IPAddress addr = null
        )
        {
            // Without an address the room uses the fixed default group, so rooms built with the
            // same port and no address share one group.
            if (addr == null)
                addr = IPAddress.Parse("224.0.0.224");

            multisourceAddress = addr;
            port = _port;

            receivedMessages = new List<byte[]>();

            joined = false;
            disconnected = false;
        }

        public void joinRoom()
        {
            try
            {
                disconnectionTime = 0;
                IPAddress Address = multisourceAddress;
                remoteEndPoint = new IPEndPoint(Address, port);
                localEndPoint = new IPEndPoint(IPAddress.Any, port);

                // Rejoining replaces both clients, so the earlier sockets are closed first to free
                // the port before the reader binds it again.
                if (_clientWriter != null) _clientWriter.Close();
                if (_clientReader != null) _clientReader.Close();
                _clientWriter = new UdpClient();
                _clientWriter.JoinMulticastGroup(Address);

                _clientReader = new UdpClient();
                // Address reuse is set before Bind, so the bind can succeed while another socket
                // holds the same port.
                _clientReader.ExclusiveAddressUse = false;
                _clientReader.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _clientReader.Client.Bind(localEndPoint);
                _clientReader.JoinMulticastGroup(Address);

                joined = true;
                disconnected = false;

                // If any step above throws, joined keeps its old value, so a failed first join
                // leaves the room idle until joinRoom is called again.
                ThreadTools.runInThreadPool(() => { receiveLoop(); });
            }
            catch (Exception ex)
            {
                cpp.unused(ex);
            }
        }
        /// <summary>
        /// Rejoins only when joined and disconnected. disconnectionTime sums kgt.secondsThisFrame
        /// and must exceed 2, so with 0.5 per frame the sum is 2.0 after four frames, which is not
        /// enough, and the rejoin happens on the fifth; joinRoom then resets the sum.
        /// </summary>
        public void update(TordeNoTime kgt)
        {
            if (joined)
            {
                if (disconnected)
                {
                    disconnectionTime += kgt.secondsThisFrame;
                    if (disconnectionTime > 2)
                    {
                        joinRoom();
                    }
                }
            }
        }

        /// <summary>
        /// Starts one receive whose callback queues the datagram and calls receiveLoop again, so
        /// only one receive is pending at a time and the chain ends at the first exception.
        /// </summary>
        void receiveLoop()
        {
            try
            {
                _clientReader.BeginReceive(asyncRes =>
                {
                    try
                    {
                        // EndReceive writes the sender's endpoint into localEndPoint; joinRoom
                        // rebuilds that field on every join.
                        byte[] fileData = _clientReader.EndReceive(asyncRes, ref localEndPoint);

                        lock (receivedMessages)
                        {
                            receivedMessages.Add(fileData);
                            // At 33 entries the oldest is dropped, so a caller that polls too
                            // slowly loses the earliest messages.
                            if (receivedMessages.Count > 32)
                                receivedMessages.RemoveAt(0);
                        }

                        receiveLoop();
                    }
                    catch
                    {
                        disconnected = true;
                    }
                }, null);
            }
            catch
            {
                disconnected = true;
            }
        }

        public void writeMessageToRoom(string msg)
        {
            writeMessageToRoom(cpp.stringToBytes(msg));
        }

        public void writeMessageToRoom(MemoryStream ms)
        {
            writeMessageToRoom(ms.ToArray());
        }

        /// <summary>
        /// Only writers backed by a MemoryStream are sent; any other stream type is dropped without
        /// notice.
        /// </summary>
        public void writeMessageToRoom(KMLWriter kml)
        {
            MemoryStream ms = kml.getStream() as MemoryStream;
            if (ms == null)
                return;

            writeMessageToRoom(ms.ToArray());
        }
        /// <param name="buffer">Buffer containing some bytes to send. Modifications to this buffer may or may not be seen by other players.</param>
        public void writeMessageToRoom(byte[] buffer)
        {
            // Messages written before joining are discarded, not queued.
            if (!joined)
                return;
            try
            {
                _clientWriter.Send(buffer, buffer.Length, remoteEndPoint);
            }
            catch
            {
                disconnected = true;
            }
        }
        /// <summary>
        /// Takes the oldest received message from the queue.
        /// </summary>
        /// <returns>The message bytes, or null when no message is waiting.</returns>
        public byte[] readMessageFromRoom()
        {
            // Takes the same lock as the receive callback, so a message is never removed while
            // another is being appended.
            lock (receivedMessages) 
            {
                if (receivedMessages.Count > 0)
                {
                    try
                    {
                        byte[] buffer = receivedMessages[0];
                        receivedMessages.RemoveAt(0);
                        return buffer;
                    }
                    catch { }
                }
            }

            return null;
        }
    }
}
