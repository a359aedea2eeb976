/*
 * Groups five integer alarm settings: voltage and threshold bounds plus an update interval.
 */
namespace GarvaNex
{
    public struct ALARM
    {   
        public int voltagelow;
        public int voltagehigh;
        public int thresholdlow;
        public int thresholdhigh;
        public int updateinterval;
    };
}
