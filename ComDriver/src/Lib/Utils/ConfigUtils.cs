using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO.Ports;

namespace ComDriver.Lib.Utils
{
    public static class ConfigUtils
    {
        /// <summary>
        /// This method returns list of network interfaces which will be suitable for reliable communication between computer and target.
        /// </summary>
        /// <returns>List of InterNetwork network interfaces (excluding InterNetworkV6).</returns>
        public static List<IPAddress> GetCompatibleNetworkInterfaces()
        {
            // The host's own addresses are found by resolving its host name through DNS.
            IPHostEntry ipHostInfo = Dns.GetHostEntry(Dns.GetHostName());
            List<IPAddress> ip_addr_list = new List<IPAddress>(ipHostInfo.AddressList);

            // Both inserts go at index 0, so the list starts with Loopback, then Any, then the
            // host addresses.
            ip_addr_list.Insert(0, IPAddress.Any);
            ip_addr_list.Insert(0, IPAddress.Loopback);

            // IPv6 addresses are dropped. Loopback and Any are IPv4, so they always stay in the
            // list.
            return ip_addr_list.FindAll(x => { return (x.AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6); });
        }
        /// <summary>
        /// This method returns list of available com ports.
        /// </summary>
        /// <returns>List of COM ports which are available on machine.</returns>
        public static List<string> GetAvailableComPorts()
        {
            var all_port_names = SerialPort.GetPortNames();
            var working_port_names = new List<string>();
            foreach (var port_name in all_port_names)
            {
                try
                {
                    // A port is listed only if it can be opened right now. Ports that are busy or
                    // fail to open are skipped without any report.
                    SerialPort port = new SerialPort(port_name);
                    port.Open();
                    port.Close();
                    working_port_names.Add(port_name);
                }
                catch (Exception)
                {
                }
            }

            return working_port_names;
        }
    }
}
