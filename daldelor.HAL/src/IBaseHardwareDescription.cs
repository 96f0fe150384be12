using System;

namespace daldelor.HAL
{
    /// <summary>
    /// base hw interface
    /// </summary>
    public interface IBaseHardwareDescription : IDisposable
    {
        /// <summary>
        /// name of the hardware
        /// </summary>
        string Name { get; }
        /// <summary>
        /// description as string
        /// </summary>
        string Description { get; }
        /// <summary>
        /// hardware version number
        /// </summary>
        Version HardwareVersion { get; }
        /// <summary>
        /// firmware version number
        /// </summary>
        Version FirmwareVersion { get; }
        /// <summary>
        /// interface version in .Net sense
        /// </summary>
        Version InterfaceVersion { get; }        
    }

    /// <summary>
    /// extended revision of IBaseHardwareDescription 
    /// </summary>
    public interface IBaseHardwareDescription_2 : IBaseHardwareDescription, IDisposable
    {
        /// <summary>
        /// assembly version in .Net sense
        /// </summary>
        Version AssemblyVersion { get; }
    }
}
