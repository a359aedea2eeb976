/*
 * Groups four integer settings for detection, bit mode and minimum peaks; PARAM_STRUCT embeds one.
 */
namespace GarvaNex
{
    public struct HW
    {
        public int AutoDetection;
        public int BalluffBit;
        public int MTSminPeak;
        public int BalluffminPeak;
    };
}
