/*
 * Combines integer scaling, offset, resolution and error fields with nested DATAFORMAT and
 * MEASMODE values.
 */
namespace GarvaNex
{
    public struct SSI
    {
        public  int scalefactor;
        public  int offset;
        public int resolution;
        public int errorcounter;
        public int errordata;
        public DATAFORMAT dataformat;
        public MEASMODE measmode;
    };
}
