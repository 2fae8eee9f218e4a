/*
 * Names the two TFTP transfer directions, Get and Put.
 */
using System.ComponentModel.Design;
using System.Net.Sockets;

namespace TFTPClient
{
    public enum TransferType { Get, Put };
}
