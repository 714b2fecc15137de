using System.Net.Sockets;
using System.Text;

namespace TelmeRix
{
    /// <summary>
    /// Answers every datagram on the pattern port with this device's name, so that a pattern
    /// server on the network finds the device by name.
    /// </summary>
    public static class ServerResponder
    {
        public static string ResponseName;

        public static async void Start()
        {
            var udp = new UdpClient(PatternIO.Port);
            while (true)
            {
                var request = await udp.ReceiveAsync();
                var name = Encoding.UTF8.GetBytes(ResponseName);
                await udp.SendAsync(name, name.Length, request.RemoteEndPoint);
            }
        }
    }
}
