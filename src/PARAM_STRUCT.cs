/*
 * Gathers the whole parameter set into one value type. It holds scalar integers, a model number
 * spread over five strings, and every other settings struct nested by value, so assigning one
 * copies all nested fields.
 */
namespace GarvaNex
{
    public struct PARAM_STRUCT
    {
        public int firmware;
        public int serialnumber;
        public int gradient;
        public int chargepump;
        public int cycletime;
        public int length;
        public int length_inverse;
        public int startwidth;
        public int blankwidth;
        public int triminterval;
        public int thresholdmulti;
        /// <summary>
        /// In a default instance these five strings are null and every integer field is zero.
        /// </summary>
        public string  modelnumber1_4;
        public string modelnumber5_8;
        public string modelnumber9_12;
        public string modelnumber13_16;
        public string modelnumber17_20;
        public SSI ssi;
        public ALARM alarm;
        public HW hw;
        public BT bt;
        public TEMPERATURE temperature;
        public BT_ADRESS bt_adress;
        public AD_STRUCT ad_stuct;
    };
}
