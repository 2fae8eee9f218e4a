/*
 * Numbers the TFTP packet opcodes 1 to 6 and names two transfer modes.
 */
namespace TFTPClient
{
    public enum OpCodes : int { RRQ = 1, WRQ = 2, DATA = 3, ACK = 4, ERROR = 5, OACK = 6 }
    
    public enum Modes { NETASCII, OCTET }
}
