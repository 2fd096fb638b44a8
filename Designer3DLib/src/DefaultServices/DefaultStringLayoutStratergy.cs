/*
 * Inherits the centre-to-nearest-edge string layout unchanged.
 */
using Designer3DLib.CustomServices;

namespace Designer3DLib.DefaultServices
{
    public class DefaultStringLayoutStratergy : StringLayoutStratergy
    {
    }
}
