/*
 * The TCP connection to the game server (WarpConfig.warp_host : warp_port). TemplateWarpClient
 * drives it from its Update on the frame thread:
 * - socket_connect, each frame while the client is CONNECTING: starts a connect if none is under
 *   way (at most one new attempt a second) and, once the socket is up, sets isConnected, puts the
 *   client in CONNECTED and lets TemplateWarpRequestBuilder.onLogin send the waiting login;
 * - socket_recv, every recieveDelay: reads what has arrived without blocking and hands each whole
 *   frame (response: 9-byte header + payload; notify: 8-byte header + payload) to
 *   TemplateWarpClient._wc.ResponseData, one frame per call; a partial frame waits for more bytes;
 * - socket_recovering, every keep-alive tick while RECOVERING: reconnects (a fresh attempt when
 *   asked to restart); the keep-alive answer then ends the recovery;
 * - socket_send writes a request frame.
 * A socket closed or broken by the server only clears isConnected: TemplateWarpClient's keep-alive
 * count then moves the client to RECOVERING, and its recovery timeout to the lost-connection popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WarpChannel
{
    private static WarpChannel _channel;

    public static WarpChannel Channel
    {
        get
        {
            if (_channel == null)
            {
                _channel = new WarpChannel();
            }
            return _channel;
        }
    }

    public bool isConnected { get; set; }

    public WarpSocket client_socket { get; private set; }

    private bool connectPending;

    private float nextConnectTime;

    private readonly List<byte> received = new List<byte>();

    private readonly byte[] readBuffer = new byte[65536];

    private WarpChannel()
    {
        client_socket = new WarpSocket();
    }

    private void StartConnect()
    {
        client_socket.Close();
        received.Clear();
        client_socket = new WarpSocket();
        client_socket.Connect(WarpConfig.warp_host, WarpConfig.warp_port);
        connectPending = true;
        nextConnectTime = Time.time + 1f;
        UIHelper.Log("WarpChannel: connecting to " + WarpConfig.warp_host + ":" + WarpConfig.warp_port, false);
    }

    /// <summary>True once the connect under way has succeeded; a failed one is dropped.</summary>
    private bool PendingConnectDone()
    {
        if (!connectPending || client_socket.isConnecting)
        {
            return false;
        }
        connectPending = false;
        if (client_socket.isConnected)
        {
            received.Clear();
            isConnected = true;
            return true;
        }
        UIHelper.Log("WarpChannel: connect to " + WarpConfig.warp_host + ":" + WarpConfig.warp_port + " failed", true);
        client_socket.Close();
        return false;
    }

    public void socket_connect()
    {
        if (isConnected)
        {
            return;
        }
        if (PendingConnectDone())
        {
            if (TemplateWarpClient._wc != null)
            {
                TemplateWarpClient._wc.connectionState = (int)WarpConnectionState.CONNECTED;
            }
            TemplateWarpRequestBuilder.onLogin(false);
            return;
        }
        if (!connectPending && Time.time >= nextConnectTime)
        {
            StartConnect();
        }
    }

    public void socket_recovering(bool restart)
    {
        if (isConnected)
        {
            return;
        }
        if (PendingConnectDone())
        {
            UIHelper.Log("WarpChannel: reconnected, waiting for the keep-alive answer", false);
            return;
        }
        if (!connectPending || restart)
        {
            StartConnect();
        }
    }

    public void socket_recv()
    {
        WarpSocket socket = client_socket;
        bool closed = false;
        int total = 0;
        while (total < 4 * readBuffer.Length)
        {
            int count = socket.Receive(readBuffer);
            if (count < 0)
            {
                closed = true;
                break;
            }
            if (count == 0)
            {
                break;
            }
            total += count;
            for (int i = 0; i < count; i++)
            {
                received.Add(readBuffer[i]);
            }
        }

        // Every whole frame goes to ResponseData, one frame per call.
        byte[] frame;
        while (isConnected && socket == client_socket && (frame = NextFrame()) != null)
        {
            if (TemplateWarpClient._wc != null)
            {
                TemplateWarpClient._wc.ResponseData(frame);
            }
        }

        if (closed && socket == client_socket)
        {
            UIHelper.Log("WarpChannel: the server closed the connection", true);
            socket.Close();
            received.Clear();
            isConnected = false;
        }
    }

    private byte[] NextFrame()
    {
        if (received.Count < 1)
        {
            return null;
        }
        int headerLength;
        int lengthOffset;
        if (received[0] == (byte)WarpMessageTypeCode.RESPONSE)
        {
            headerLength = 9;
            lengthOffset = 5;
        }
        else if (received[0] == (byte)WarpMessageTypeCode.UPDATE)
        {
            headerLength = 8;
            lengthOffset = 4;
        }
        else
        {
            UIHelper.Log("WarpChannel: unknown frame type " + received[0] + ", dropping " + received.Count + " bytes", true);
            received.Clear();
            return null;
        }
        if (received.Count < headerLength)
        {
            return null;
        }
        int payloadLength = (received[lengthOffset] << 24) | (received[lengthOffset + 1] << 16)
            | (received[lengthOffset + 2] << 8) | received[lengthOffset + 3];
        if (payloadLength < 0)
        {
            UIHelper.Log("WarpChannel: bad frame length " + payloadLength + ", dropping " + received.Count + " bytes", true);
            received.Clear();
            return null;
        }
        int frameLength = headerLength + payloadLength;
        if (received.Count < frameLength)
        {
            return null;
        }
        byte[] frame = received.GetRange(0, frameLength).ToArray();
        received.RemoveRange(0, frameLength);
        return frame;
    }

    public void socket_send(byte[] data)
    {
        if (!client_socket.Send(data))
        {
            isConnected = false;
        }
    }

    public void socket_close()
    {
        connectPending = false;
        client_socket.Close();
        received.Clear();
        isConnected = false;
    }

    public void socket_disconnect()
    {
        socket_close();
    }
}
