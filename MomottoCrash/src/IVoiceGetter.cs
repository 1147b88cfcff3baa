/*
 * Contract for looking up the GirlVoiceConfig of a given character.
 */
namespace MomottoCrash
{
    public interface IVoiceGetter
    {
        GirlVoiceConfig Get(CharacterType characterType);
    }
}
