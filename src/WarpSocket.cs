/*
 * The TCP socket under WarpChannel. Connect starts an asynchronous connect and returns at once;
 * the frame thread polls it (isConnecting). Receive never blocks: it takes only what
 * has arrived. Send writes the whole buffer.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

public class WarpSocket
{
    private Socket socket;

    private Task connectTask;

    private bool closed;

    public bool isConnecting
    {
        get { return !closed && connectTask != null && !connectTask.IsCompleted; }
    }

    public bool isConnected
    {
        get
        {
            return !closed && connectTask != null && connectTask.Status == TaskStatus.RanToCompletion
                && socket != null && socket.Connected;
        }
    }

    public void Connect(string host, int port)
    {
        try
        {
            socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            socket.NoDelay = true;
            connectTask = socket.ConnectAsync(host, port);
        }
        catch (Exception e)
        {
            UIHelper.Log("WarpSocket.Connect " + host + ":" + port + " failed: " + e.Message, true);
            connectTask = Task.FromException(e);
        }
    }

    /// <summary>
    /// Copies the bytes that have arrived into buffer. Returns their count (0 when nothing has
    /// arrived), or -1 when the connection is closed or broken.
    /// </summary>
    public int Receive(byte[] buffer)
    {
        if (!isConnected)
        {
            return -1;
        }
        try
        {
            int available = socket.Available;
            if (available > 0)
            {
                return socket.Receive(buffer, 0, Math.Min(available, buffer.Length), SocketFlags.None);
            }
            // Readable with nothing to read: the other side has closed the connection.
            if (socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0)
            {
                return -1;
            }
            return 0;
        }
        catch (Exception e)
        {
            UIHelper.Log("WarpSocket.Receive failed: " + e.Message, true);
            return -1;
        }
    }

    public bool Send(byte[] data)
    {
        if (!isConnected)
        {
            return false;
        }
        try
        {
            int sent = 0;
            while (sent < data.Length)
            {
                sent += socket.Send(data, sent, data.Length - sent, SocketFlags.None);
            }
            return true;
        }
        catch (Exception e)
        {
            UIHelper.Log("WarpSocket.Send failed: " + e.Message, true);
            return false;
        }
    }

    public void Close()
    {
        closed = true;
        if (socket != null)
        {
            try
            {
                socket.Close();
            }
            catch (Exception e)
            {
                UIHelper.Log("WarpSocket.Close: " + e.Message, true);
            }
        }
        if (connectTask != null && !connectTask.IsCompleted)
        {
            // Observe the fault of a connect cut short by Close.
            connectTask.ContinueWith(t => { var ignored = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
