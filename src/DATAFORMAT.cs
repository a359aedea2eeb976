/*
 * Groups four integer data-format settings; SSI embeds one as its dataformat field.
 */
namespace GarvaNex
{
    public struct DATAFORMAT
    {
        public int coding;
        public int alarm;
        public int nbit;
        public int filter;
    };
}
