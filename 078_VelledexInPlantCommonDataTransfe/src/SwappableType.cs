/*
 * Kinds of swappable hardware module, with None as the default.
 */
namespace Velledex.InPlant.Common.DataTransferObjects
{
    public enum SwappableType
    {
        None,
        ExpansionModule,
        PersonalityModule,
        Battery
    }
}
