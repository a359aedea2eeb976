using System.Linq;

namespace GarvaNex
{
    /// <summary>
    /// No member has value 0, so default(SERCMD) matches no named command. Every value is below
    /// 0x80, so each command fits in one byte.
    /// </summary>
    public enum SERCMD 
    {
        /// <summary>
        /// ACK and NAK use the ASCII control codes of those names; TERMINATOR is ASCII carriage
        /// return.
        /// </summary>
        ACK = 0x06,																///< Acknowledge
        NAK = 0x15,																///< Not acknowledge
        TERMINATOR = 0x0d,														///< Terminator
        READ = 0x52,															///< Read parameter from EEPROM
        WRITE = 0x57,															///< Write parameter to EEPROM
        SAVE = 0x53,															///< Save parameter in EEPROM used with write
        SAVE_FACTORY = 0x46,													///< Save factory settings
        RELOAD_PARA = 0x4C,														///< Reloads EEPROM settings from uC
        READ_POSITION = 0x3F,               									///< Issues a position read only in streaming mode
        READ_THRESHOLD_PEAK = 0x7d,             								///< Reads the peak value of the most recnt sensor stick cycle
        READ_TEMP = 0x7e,                       								///< Reads the current temperature, only in Balluff bit mode
        READ_VCC = 0x5b,                        								///< Reads the Vcc level
        READ_THRESHOLD_PWM = 0x7b,												///< Read back PWM threshold level
        SW_RESET = 0x7c,														///< Forces a software reset of the BL5
        BT_DISABLE = 0x21,                      								///< If Bluetooth is enabled, disabled it
        SERCMD_READ_MAGNETTYPE = 0x7A  										///< Reads which magnet is present MTS or Balluff
    };
}
