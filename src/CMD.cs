/*
 * Byte constants for serial handshakes: ACK, NAK and terminator taken from SERCMD, plus '@'.
 */
namespace GarvaNex
{
    public static class CMD
    {
        public const byte ack = (byte)SERCMD.ACK;
        public const byte nak = (byte)SERCMD.NAK;
        public const byte CR = (byte)SERCMD.TERMINATOR;
        public const byte AT = (byte)'@';
    };
}
