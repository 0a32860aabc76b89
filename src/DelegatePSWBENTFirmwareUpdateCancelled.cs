/*
 * Declares a delegate with no parameters and a void return, so subscribers receive no arguments.
 */
namespace RalvaTia
{
    public delegate void DelegatePSWBENTFirmwareUpdateCancelled();
}
