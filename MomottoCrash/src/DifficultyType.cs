/*
 * Lists four difficulty levels, Easy through VeryHard, valued 0 to 3.
 */
namespace MomottoCrash
{
    public enum DifficultyType
    {
        Easy,
        Normal,
        Hard,
        VeryHard,
    }
}
