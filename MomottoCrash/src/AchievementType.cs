/*
 * Enumerates achievement identifiers, with None as the zero value meaning no achievement.
 */
namespace MomottoCrash
{
    public enum AchievementType
    {
        None,
        // Steam_momo_000
        Steam_momo_000,
        // Steam_momo_001
        Steam_momo_001,
        // Steam_momo_002
        Steam_momo_002,
        // Steam_momo_003
        Steam_momo_003,
    }
}
