/*
 * Interface whose DeactivateAppAsync reports its outcome as a ReturnValue__OK_Error.
 */
using PRITENIX.ReturnValues;
using System.Threading.Tasks;

namespace PRITENIX.Service
{
    public interface IDeactivationService
    {
        Task<ReturnValue__OK_Error> DeactivateAppAsync();
    }
}
