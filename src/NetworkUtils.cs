/*
 * Finds the machine's IPv4 addresses through DNS and its network interfaces. GetLocalIPAddress
 * returns the last IPv4 address the host name resolves to. GetCurrentNetworkCard keeps only
 * interfaces that are up and of Ethernet or Wi-Fi type, and pairs their unicast addresses with the
 * host's resolved IPv4 addresses. For each match it builds a NetworkCard with a type and a
 * broadcast address, then returns the first one.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
 using System.Net.Sockets;
using System.Collections.Generic;
using UnityEngine;


public class NetworkUtils
{
     public static string GetLocalIPAddress()
     {
        string result ="";
        var host = Dns.GetHostEntry(Dns.GetHostName());
        // Each IPv4 match overwrites result, so the last IPv4 entry in AddressList is the one
        // returned.
        foreach (var ip in host.AddressList)
        {
           if (ip.AddressFamily == AddressFamily.InterNetwork)
           {
               Debug.Log("ip possible=" + ip);
               result = ip.ToString();
           }
        }

        if (result != null)
        {
            return result;
           
        }
        throw new Exception("No network adapters with an IPv4 address in the system!");
    }

    /// <summary>
    /// Every interface counts as physical here, so selection rests on the type and status checks in
    /// the caller.
    /// </summary>
    public static bool isPhysicalNetworkInterface(NetworkInterface ni) {
        bool isPhysical = true;

        return isPhysical;
    }

    internal static NetworkCard GetCurrentNetworkCard()
    {
        List<NetworkCard> listNetworkCard = new List<NetworkCard>();

        // The host's own resolved addresses act as a filter: an interface address is kept only if
        // DNS also reports it for this host name.
        IPAddress[] ipAddress = Dns.GetHostAddresses(Dns.GetHostName());

        foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
        {
            if (isPhysicalNetworkInterface(networkInterface))
            {
                if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet || networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                {
                    if (networkInterface.OperationalStatus == OperationalStatus.Up)
                    {
                        Debug.Log("Other Interface : " + networkInterface.Name + " --- " + networkInterface.Description);
                        foreach (UnicastIPAddressInformation unicastIPInformation in networkInterface.GetIPProperties().UnicastAddresses)
                        {
                            foreach (IPAddress ipAddr in ipAddress)
                            {
                                // Addresses are compared by their string form, and only
                                // InterNetwork host addresses take part, so IPv6 unicast addresses
                                // never match.
                                if (ipAddr.AddressFamily == AddressFamily.InterNetwork && ipAddr.ToString().Equals(unicastIPInformation.Address.ToString()))
                                {
                                    NetworkCard networkCard = new NetworkCard(networkInterface.Name,
                                        networkInterface.Description, unicastIPInformation.Address.ToString());
                                    if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                                    {
                                        networkCard.Type = "WIFI";
                                    }
                                    else if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                                    {
                                        networkCard.Type = "ETH";
                                    }

                                    byte[] ipAddressBytes = unicastIPInformation.Address.GetAddressBytes();
                                    byte[] subnetMaskBytes = unicastIPInformation.IPv4Mask.GetAddressBytes();

                                    if (ipAddressBytes.Length != subnetMaskBytes.Length)
                                    {
                                        Debug.LogWarning("Les longueurs de l'adresse et du sous masque different");
                                    }

                                    byte[] broadcastAddress = new byte[ipAddressBytes.Length];
                                    for (int i = 0; i < broadcastAddress.Length; i++)
                                    {
                                        broadcastAddress[i] = (byte)(ipAddressBytes[i] | (subnetMaskBytes[i] ^ 255));
                                    }

                                    networkCard.IpBroadcast = new IPAddress(broadcastAddress).ToString();

                                    listNetworkCard.Add(networkCard);
                                }
                            }
                        }
                    }
                }
            }
        }
        // When several interfaces or addresses match, only the first found in interface
        // enumeration order is returned; when none qualify, the result is null.
        if (listNetworkCard.Count > 0)
        {
            return listNetworkCard[0];
        }
        else
        {
            return null;
        }
    }
}
