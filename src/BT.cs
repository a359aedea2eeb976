/*
 * Pairs an integer mode with an integer password; copying the struct copies both.
 */
namespace GarvaNex
{
    public struct BT
    {   
        public int Mode;
        public int Password;
    };
}
