/*
 * Declares a callback type taking no arguments and returning nothing, so handlers get no data.
 */
namespace RalvaTia
{
    public delegate void DelegatePBMWFirmwareUpdateFinished();
}
