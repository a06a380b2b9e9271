/*
 * Names seventeen family relationships, numbered from zero in declared order, so the default value
 * is Son.
 */
namespace MileTix
{
    public enum Relationship
    {
        Son, Grandson, GreatGrandson, SonInLaw, Stepson, Father, FatherInLaw, Stepfather, Grandfather, GreatGrandfather,
            Brother, BrotherInLaw, Uncle, GreatUncle, Nephew, GreatNephew, Cousin
    }
}
