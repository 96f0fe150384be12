/*
 * Camera driver contract working with RESOLUTION values and, unlike ICamera2, without Deinit; Init
 * takes a logger and a control object whose type the interface leaves open.
 */
using System;
using System.Collections.Generic;
using daldelor.Logging;

namespace daldelor.HAL
{
    [Obsolete("Use interface camera2 instead.")]
    public interface ICamera1 : IBaseHardwareDescription
    {
        bool Init(ILogger logger, Object control);

        RESOLUTION SetResolution(RESOLUTION resolution);

        bool StartPreview();
        bool StopPreview();

        bool Capture();

        List<RESOLUTION> Resolutions { get; }

        RESOLUTION Resolution { get; }

        string SaveFolder { get; set; }
        string FileName { get; set; }
    }
}
