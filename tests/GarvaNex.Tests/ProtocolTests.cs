using System;
using GarvaNex;
using Xunit;

namespace GarvaNex.Tests
{
    public class ProtocolTests
    {
        // The COM tab lists Enum.GetValues(typeof(EEPROMData)) and sends the selected index as the address;
        // Read All sends 0 ... NumParameters (48).
        [Fact]
        public void AddressListIndexIsTheAddress()
        {
            Array addresses = Enum.GetValues(typeof(EEPROMData));
            // Checks indices 0 through 49, so any gap or reordering among the first 50 members
            // shifts the addresses sent and fails here.
            for (int i = 0; i <= 49; i++)
            {
                Assert.Equal(i, (int)(EEPROMData)addresses.GetValue(i));
            }
        }

        // "R?\r", "R}\r", "R~\r", "R[\r", "R{\r" are routed back by the member their command byte names;
        // "W@PROG\r" is answered with ACK '@' CR.
        [Fact]
        public void TextCommandsAndProgHandshakeNameTheirMembers()
        {
            // Each cast needs the member's numeric value to equal its command character's ASCII
            // code.
            Assert.Equal(EEPROMData.position, (EEPROMData)'?');
            Assert.Equal(EEPROMData.AD_PeakThreshold, (EEPROMData)'}');
            Assert.Equal(EEPROMData.AD_uCTemperature, (EEPROMData)'~');
            Assert.Equal(EEPROMData.AD_VCC, (EEPROMData)'[');
            Assert.Equal(EEPROMData.AD_THRESHOLD, (EEPROMData)'{');
            // CMD.ack must be 0x06, ASCII ACK, and CMD.AT must be the '@' taken from the handshake
            // text.
            Assert.Equal(new byte[] { 0x06, (byte)"W@PROG"[1], (byte)'\r' }, new byte[] { CMD.ack, CMD.AT, CMD.CR });
        }
    }
}
