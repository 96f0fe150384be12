/*
 * Car cradle driver contract: Activate takes a MAC address string, ButtonPressed is a plain
 * EventHandler, and Cradle is exposed as object.
 */
using System;
using daldelor.Logging;

namespace daldelor.HAL
{
    public interface ICarCradle1 : IBaseHardwareDescription_2
    {
        bool Init(ILogger logger);
        bool Activate(string macAddress);
        bool Activated { get; }
        bool Deactivate();

        event EventHandler ButtonPressed;

        object Cradle { get; }
        string DisplayPortName { get; }
    }
}
