/*
 * Seven-value enumeration; an unset field of this type defaults to Labor, the zero value.
 */
namespace Veldalin.Api.Models
{
    public enum LineItemBaseType
    {
        Labor,
        Equipment,
        Materials,
        Commitment,
        Owner_Cost,
        Professional_Services,
        Other
    }
}
