/*
 * Quality levels with explicit, non-consecutive integer values, so casting any other int gives an
 * unnamed member.
 */
namespace ZenteNo.Quality
{
    public enum QualityType
    {
        Fastest = 0,
        Normal = 2,
        Good = 3,
        Fantastic = 5
    }
}
