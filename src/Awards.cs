/*
 * Lists six award kinds, numbered from zero in declared order, so the default value is AllStar.
 */
namespace MileTix
{
    public enum Awards { AllStar, RookieOfTheYear, SilverSlugger, GoldGlove, CyYoung, MostValuablePlayer };
}
