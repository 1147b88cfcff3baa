/*
 * Enumerates the skew span modes, Default and AsMaxSkewFactor, inside DG.Tweening.
 */
namespace DG.Tweening
{
    public enum TMPSkewSpanMode
    {
        Default,
        AsMaxSkewFactor,
    }
}
