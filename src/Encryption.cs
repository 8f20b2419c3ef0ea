using CalviNor;
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>
/// Fetches UTC time from daytime servers over TCP port 13 on a background thread. The result is
/// reported through OnServerTimeRequested.
/// </summary>
public class Encryption : SceneInstance<Encryption>
{
    /// <summary>
    /// Blocks a second request while one is running. It is cleared on every exit path.
    /// </summary>
    private bool isLock = false;

    public event MethodInt OnServerTimeRequested;

    /// <summary>
    /// Time servers to connect to, tried in order.
    /// </summary>
    private readonly string[] timeServers = new string[]
    {
        "time-c.nist.gov",
        "nist1-macon.macon.ga.us",
        "wolfnisttime.com",
        "time-a.nist.gov",
        "time-b.nist.gov"
    };

    /// <summary>
    /// Time out in seconds. Over 1 second, it will considered as unable to connect to the server.
    /// </summary>
    private const float timeout = 1;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The handler gets seconds since 1970 UTC, or -1 when offline or when no server answers.
    /// Offline, it is raised on the caller's thread. Otherwise it is raised on the worker thread,
    /// so handlers must not touch Unity objects directly.
    /// </summary>
    public void GetNetworkTimeAsync()
    {
        if (!isLock)
        {
            isLock = true;
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                Thread thread = new Thread(new ThreadStart(GetNetworkUTCTime));
                thread.Start();
            }
            else
            {
                if (OnServerTimeRequested != null)
                {
                    OnServerTimeRequested(-1);
                }

                isLock = false;
            }
        }
    }

    private void GetNetworkUTCTime()
    {
        int time = -1;
        TcpClient client = null;
        try
        {
            // Servers are tried in order. The first to connect within timeout is used and the rest
            // are skipped.
            for (int i = 0; i < timeServers.Length; i++)
            { 
                client = new TcpClient();
                IAsyncResult result = client.BeginConnect(timeServers[i], 13, null, null);
                
                // A refused or unresolved server also completes the attempt, but leaves the client
                // unconnected.
                bool success = result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(timeout)) && client.Connected;
                if (success)
                {
                    StreamReader sr = new StreamReader(client.GetStream());
                    // The daytime service sends one line and closes the connection, which ends
                    // ReadToEnd.
                    string serverResponse = sr.ReadToEnd();

                    time = GetUnixTime(serverResponse);
                    Debug.Log("Server time in Unix" + time);
                    client.Close();
                    break;
                }
                else
                {
                    Debug.Log("Fail to connect time server");
                    client.Close();
                    continue;
                }
            }
        }
        catch
        {
            // Any exception, including a malformed response, ends the whole loop and leaves time
            // at -1.
            Debug.Log("Exception: Fail to connect time server");
        }
        finally
        {
            if (client != null)
            {
                client.Close();
            }
            // Runs whatever happened, so each started request raises exactly one callback.
            if (OnServerTimeRequested != null)
            {
                OnServerTimeRequested(time);
            }

            isLock = false;
        }
    }

    /// <summary>
    /// Convert server response to Unix time of UTC +0.
    /// </summary>
    /// <param name="serverResponse"></param>
    private static int GetUnixTime(string serverResponse)
    {
        // Expects space-separated tokens with the date as YY-MM-DD in tokens[1], the time as
        // HH:MM:SS in tokens[2] and a health flag in tokens[5]. Only "0" is accepted. The year has
        // two digits, hence +2000.
        if (!String.IsNullOrEmpty(serverResponse))
        {
            // Split the response string.
            string[] tokens = serverResponse.Split(' ');

            // Check the number of tokens.
            if (tokens.Length >= 6)
            {
                // Check the health status of the server.
                string health = tokens[5];
                if (health == "0")
                {
                    // Parse date and time.
                    string[] dateTokens = tokens[1].Split('-');
                    string[] timeTokens = tokens[2].Split(':');

                    DateTime time = new DateTime(
                        Convert.ToInt32(dateTokens[0]) + 2000,  // Year.
                        Convert.ToInt32(dateTokens[1]),  // Month.
                        Convert.ToInt32(dateTokens[2]),  // Day.
                        Convert.ToInt32(timeTokens[0]),  // Hour.
                        Convert.ToInt32(timeTokens[1]),  // Minute.
                        Convert.ToInt32(timeTokens[2])); // Second.

                    return (int)(time - new DateTime(1970, 1, 1)).TotalSeconds;
                }
            }
        }
        // Returned for an empty response, fewer than six tokens or a nonzero health flag.
        return -1;
    }
}
