/*
 * Lists the kinds of value that can be imported, numbered from zero in declaration order.
 */
namespace ShewhartControlCards
{
    public enum ValueImport
    {
        Concentration,
        ConcentrationInclGraduir,
        GraduirChrom,
        GraduirMet,
        Area,
        Height
    }
}
