/*
 * Declares a parameterless, void-returning delegate type, so any handler receives no event
 * details.
 */
namespace RalvaTia
{
    public delegate void DelegatePSWBENTFirmwareUpdateFinished();
}
