/*
 * Groups five integer measurement-mode fields; SSI embeds one as its measmode field.
 */
namespace GarvaNex
{
    public struct MEASMODE
    {
        public int error;
        public int alarm;
        public int mode;
        public int nmagnet;
        public int direction;
    };
}
