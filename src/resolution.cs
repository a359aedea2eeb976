/*
 * Fixed integer steps of 1, 5, 10, 20, 50 and 100 as named constants.
 */
namespace GarvaNex
{
    public static class resolution
    {
        public const int one = 1;
        public const int five = 5;
        public const int ten = 10;
        public const int twenty = 20;
        public const int fifty = 50;
        public const int onehundred = 100;
    };
}
