using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Xamarin.Forms;

namespace TelmeRix
{
    /// <summary>
    /// Listens for one pattern server at a time on TCP port 20002 and raises its patterns. Every
    /// event is raised on the main thread, and IsConnected changes in the same step.
    /// </summary>
    public class PatternIO
    {
        public const int Port = 20002;

        private readonly TcpListener listener = TcpListener.Create(Port);
        private TcpClient client;

        public event EventHandler<PatternEventArgs> PatternChanged;
        public event EventHandler PatternServerConnected;
        public event EventHandler PatternServerDisconnected;

        public PatternIO()
        {
            ServerResponder.Start();
            listener.Start();
            Listen();
        }

        public bool IsConnected { get; private set; }

        /// <summary>This device's IPv4 addresses on the interfaces that are up, loopback left out.</summary>
        public IEnumerable<string> IP_Strings
        {
            get
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up
                        && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                    .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                    .Select(a => a.Address.ToString());
            }
        }

        /// <summary>Drops the pattern server's connection, if any; the next one is then accepted.</summary>
        public void Restart()
        {
            client?.Dispose();
        }

        private async void Listen()
        {
            while (true)
            {
                client = await listener.AcceptTcpClientAsync();
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsConnected = true;
                    PatternServerConnected?.Invoke(this, EventArgs.Empty);
                });
                try
                {
                    var reader = new StreamReader(client.GetStream());
                    string line;
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        var pattern = Parse(line);
                        if (pattern != null)
                        {
                            Device.BeginInvokeOnMainThread(() => PatternChanged?.Invoke(this, new PatternEventArgs(pattern)));
                        }
                    }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    // The connection was dropped by Restart or reset by the server.
                }
                client.Dispose();
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsConnected = false;
                    PatternServerDisconnected?.Invoke(this, EventArgs.Empty);
                });
            }
        }

        /// <summary>
        /// "RGB bits red green blue bgRed bgGreen bgBlue size", all integers; null for a line that
        /// does not fit.
        /// </summary>
        private static RGB_Pattern Parse(string line)
        {
            var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length != 9 || words[0] != "RGB")
            {
                return null;
            }
            var values = new int[words.Length];
            for (int i = 1; i < words.Length; i++)
            {
                if (!int.TryParse(words[i], out values[i]))
                {
                    return null;
                }
            }
            return new RGB_Pattern
            {
                ColorBitDepth = values[1],
                PatternRed = values[2],
                PatternGreen = values[3],
                PatternBlue = values[4],
                BackgroundRed = values[5],
                BackgroundGreen = values[6],
                BackgroundBlue = values[7],
                PatternSize = values[8],
            };
        }
    }
}
