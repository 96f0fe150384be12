/*
 * Declares a hardware module that reports which DeviceTypes value describes this device.
 */
using System;

namespace daldelor.HAL
{
	public interface IDeviceType : IBaseHardwareDescription, IDisposable
	{
		DeviceTypes DeviceType { get; }
	}
}
