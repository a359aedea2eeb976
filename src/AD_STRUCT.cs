/*
 * Holds an integer maximum and a float slope as one value type.
 */
namespace GarvaNex
{
    public struct AD_STRUCT
    {
        public int AD_Max;
        public float AD_Slope;
    };
}
