/*
 * Static helpers for IPv4 addressing. They convert addresses between dotted strings and integers,
 * and derive network and broadcast addresses from a mask. They also compare subnets and read the
 * first IPv4 address and mask of a network adapter. GetAdapterList gives the adapters to query,
 * and GetIpAddress and GetSubnetMask give the values that IsInSameSubnet and the address helpers
 * take.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net;

namespace Globals
{
    public static class NetworkUtils
    {
        /// <summary>
        /// IPAddress.Parse throws if the string is not a valid address.
        /// </summary>
        public static int ipAddressStringToInt(string strIpAddress)
        {
            IPAddress ipAddress = System.Net.IPAddress.Parse(strIpAddress);
            byte[] bytes = ipAddress.GetAddressBytes();
            if(BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return BitConverter.ToInt32(bytes, 0);
        }

        public static string ipAddressIntToString(Int32 intIpAddress)
        {
            var byteAddress = BitConverter.GetBytes(intIpAddress);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(byteAddress);
            }
            IPAddress ipAddress = new IPAddress(byteAddress);
            return ipAddress.ToString();
        }

        public static IPAddress GetBroadcastAddress(this IPAddress address, IPAddress subnetMask)
        {
            byte[] ipAdressBytes = address.GetAddressBytes();
            byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

            // An IPv4 address with an IPv6-length mask, or the reverse, is rejected here.
            if (ipAdressBytes.Length != subnetMaskBytes.Length)
                throw new System.ArgumentException("Lengths of IP address and subnet mask do not match.");

            byte[] broadcastAddress = new byte[ipAdressBytes.Length];
            for (int i = 0; i < broadcastAddress.Length; i++)
            {
                broadcastAddress[i] = (byte)(ipAdressBytes[i] | (subnetMaskBytes[i] ^ 255));
            }
            return new IPAddress(broadcastAddress);
        }

        public static IPAddress GetNetworkAddress(this IPAddress address, IPAddress subnetMask)
        {
            byte[] ipAdressBytes = address.GetAddressBytes();
            byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

            if (ipAdressBytes.Length != subnetMaskBytes.Length)
                throw new System.ArgumentException("Lengths of IP address and subnet mask do not match.");

            byte[] broadcastAddress = new byte[ipAdressBytes.Length];
            for (int i = 0; i < broadcastAddress.Length; i++)
            {
                broadcastAddress[i] = (byte)(ipAdressBytes[i] & (subnetMaskBytes[i]));
            }
            return new IPAddress(broadcastAddress);
        }

        public static bool IsInSameSubnet(this IPAddress address2, IPAddress address,
           IPAddress subnetMask)
        {
            IPAddress network1 = address.GetNetworkAddress(subnetMask);
            IPAddress network2 = address2.GetNetworkAddress(subnetMask);

            return network1.Equals(network2);
        }

        public static IPAddress GetIpAddress(NetworkInterface ni)
        {
            IPAddress ipaddress = new IPAddress(0);
            var addresses = ni.GetIPProperties().UnicastAddresses;
            foreach (var address in addresses)
            {
                if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                {
                    ipaddress = address.Address;
                    break;
                }
            }
            return ipaddress;
        }

        public static IPAddress GetSubnetMask(NetworkInterface ni)
        {
            IPAddress subnetMask = new IPAddress(0);
            var addresses = ni.GetIPProperties().UnicastAddresses;

            foreach (var address in addresses)
            {
                if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                {
                    subnetMask = address.IPv4Mask;
                    break;
                }
            }
            return subnetMask;
        }

        public static List<NetworkInterface> GetAdapterList()
        {
            List<NetworkInterface> list = new List<NetworkInterface>();

            var interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var iface in interfaces)
            {
                // Keeps only adapters that are up and are neither loopback nor tunnel.
                bool ignore = (iface.NetworkInterfaceType == NetworkInterfaceType.Loopback) || (iface.NetworkInterfaceType == NetworkInterfaceType.Tunnel) || (iface.OperationalStatus != OperationalStatus.Up);

                if (ignore == false)
                    list.Add(iface);
            }
            return list;
        }
    }
}
