/*
 * Music ranks valued in declaration order, from None as 0 to MMM as 7.
 */
namespace MomottoCrash
{
    public enum MusicRank
    {
        None,
        D,
        C,
        B,
        A,
        M,
        MM,
        MMM
    }
}
