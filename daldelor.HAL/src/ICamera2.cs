/*
 * Camera driver contract that uses System.Drawing.Size for resolutions and adds Deinit;
 * SetResolution returns a Size, where ICamera1 returns RESOLUTION.
 */
using System;
using System.Collections.Generic;
using daldelor.Logging;
using System.Drawing;

namespace daldelor.HAL
{
    public interface ICamera2 : IBaseHardwareDescription
    {
        bool Init(ILogger logger, Object control);
        bool Deinit();

        Size SetResolution(Size resolution);

        bool StartPreview();
        bool StopPreview();

        bool Capture();

        List<Size> Resolutions { get; }

        Size Resolution { get; }

        string SaveFolder { get; set; }
        string Filename { get; set; }
    }
}
