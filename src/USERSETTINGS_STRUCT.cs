/*
 * Carries eight integer settings whose names match fields of SSI, DATAFORMAT and MEASMODE, laid
 * out flat without nesting.
 */
namespace GarvaNex
{
    public struct USERSETTINGS_STRUCT
    {
        public int resolution;
        public int errorcounter;
        public int errordata;
        public int coding;
        public int nbit;
        public int filter;
        public int mode;
        public int direction;
    };
}
