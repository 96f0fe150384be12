/*
 * Checks how HAL picks a driver. Test devices that differ only in InterfaceVersion are registered,
 * and GetBest must return an instance of the registered type with the highest interface version.
 * Types that cannot be instantiated must be refused by Register.
 */
using System;
using daldelor.HAL;
using Xunit;

namespace Libraries.Tests
{
    /// <summary>
    /// Every reported property is fixed except InterfaceVersion, so the ranking in GetBest can
    /// depend only on that value. Because the class is abstract, the test expects Register to
    /// reject it.
    /// </summary>
    public abstract class TestDevice : IDeviceType
    {
        public string Name => GetType().Name;
        public string Description => "test device";
        public Version HardwareVersion => new Version(1, 0);
        public Version FirmwareVersion => new Version(1, 0);
        public abstract Version InterfaceVersion { get; }
        public DeviceTypes DeviceType => DeviceTypes.Unknown;
        public void Dispose() { }
    }

    public class TestDeviceV1 : TestDevice { public override Version InterfaceVersion => new Version(1, 0); }
    public class TestDeviceV2 : TestDevice { public override Version InterfaceVersion => new Version(2, 1); }
    /// <summary>
    /// Its only constructor takes a parameter, and the test expects Register to refuse it even
    /// though its 9.0 interface version is the highest.
    /// </summary>
    public class TestDeviceNoDefaultCtor : TestDevice
    {
        public TestDeviceNoDefaultCtor(int unused) { }
        public override Version InterfaceVersion => new Version(9, 0);
    }

    public class HalTests
    {
        [Fact]
        public void GetBestPicksHighestInterfaceVersionOfRegisteredDrivers()
        {
            // Both lookups are expected to return null while nothing has been registered.
            Assert.Null(HAL.GetBest<IDeviceType>());
            Assert.Null(HAL.GetBestNew<IDeviceType>());

            Assert.True(HAL.Register<TestDeviceV1>());
            Assert.True(HAL.Register<TestDeviceV2>());
            // Registering a type that is already registered still returns true.
            Assert.True(HAL.Register<TestDeviceV1>());
            Assert.False(HAL.Register<TestDevice>());
            Assert.False(HAL.Register<TestDeviceNoDefaultCtor>());

            // Version 2.1 outranks 1.0, so the result must be a TestDeviceV2 instance.
            Assert.IsType<TestDeviceV2>(HAL.GetBest<IDeviceType>());
        }
    }
}
