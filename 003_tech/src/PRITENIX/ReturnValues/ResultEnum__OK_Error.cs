/*
 * Two-state result, OK = 1 and ERROR = 2; a default value of 0 matches neither.
 */
namespace PRITENIX.ReturnValues
{
    public enum ResultEnum__OK_Error
    {
        OK = 1,
        ERROR = 2
    }
}
