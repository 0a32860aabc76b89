/*
 * Declares a delegate with no parameters and no return value, so handlers get nothing passed in.
 */
namespace FendaTor
{
    public delegate void DelegateFirmwareUpdateDetected();
}
