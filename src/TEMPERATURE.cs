/*
 * Holds three integer temperature parameters; PARAM_STRUCT embeds one as its temperature field.
 */
namespace GarvaNex
{
    public struct TEMPERATURE
    {
        public int V25;
        public int AVG_Slope;
        public int BT_Max;
    };
}
