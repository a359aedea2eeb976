/*
 * Stores an address as two integers, a high part and a low part.
 */
namespace GarvaNex
{
    public struct BT_ADRESS
    {   
        public int Address_h;
        public int Address_l;
    };
}
