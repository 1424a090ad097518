using System;
using System.Windows.Forms;
using Microsoft.VisualBasic.Devices;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using DRAREREX.Framework.UI.LocalizableResources;

namespace DRAREREX.Framework.Utility.SystemMonitor
{
    [Flags]
    public enum ApplicationReqirementsErrorCode
    {
        None = 0,
        NotHaveGpu20 = 1,
        NotHaveEnoughMemory = 2,
        LowHorizontalResolution = 4
    }

    public interface IApplicationRequirements
    {
        ScreenEx StartApplicationScreen { get; }
        bool IsHardwareAcceleration { get; }
        ApplicationReqirementsErrorCode Check(out string message);
    }

    /// <summary>What the client needs of the machine: OpenGL 2.0, memory, and a screen wide enough.</summary>
    public class ApplicationRequirements : IApplicationRequirements
    {
        private static readonly Version MIN_OPENGL_VERSION = new Version(2, 0);
        private const ulong MIN_MEMORY = 2UL << 30;
        private const int MIN_HORIZONTAL_RESOLUTION = 1280;

        /// <summary>The monitor named by the command line, if there is one with that index.</summary>
        public ScreenEx StartApplicationScreen { get; }

        /// <summary>Whether the last Check found OpenGL 2.0.</summary>
        public bool IsHardwareAcceleration { get; private set; }

        public ApplicationRequirements(bool isStartedWithMonitorParameter, int startMonitorIndex)
        {
            if (isStartedWithMonitorParameter && startMonitorIndex < Screen.AllScreens.Length)
                StartApplicationScreen = new ScreenEx(Screen.AllScreens[startMonitorIndex]);
        }

        public ApplicationReqirementsErrorCode Check(out string message)
        {
            var result = ApplicationReqirementsErrorCode.None;
            message = string.Empty;

            var openGlVersion = getOpenGlVersion();
            IsHardwareAcceleration = openGlVersion >= MIN_OPENGL_VERSION;
            if (!IsHardwareAcceleration)
            {
                result |= ApplicationReqirementsErrorCode.NotHaveGpu20;
                message += string.Format(StringResources.ApplicationRequirements_NotHaveGpu20, openGlVersion) + Environment.NewLine;
            }

            if (new ComputerInfo().TotalPhysicalMemory < MIN_MEMORY)
            {
                result |= ApplicationReqirementsErrorCode.NotHaveEnoughMemory;
                message += StringResources.ApplicationRequirements_NotHaveEnoughMemory + Environment.NewLine;
            }

            var screen = (StartApplicationScreen ?? ScreenEx.GetPrimaryMonitor()).Screen;
            if (screen.Bounds.Width < MIN_HORIZONTAL_RESOLUTION)
            {
                result |= ApplicationReqirementsErrorCode.LowHorizontalResolution;
                message += StringResources.ApplicationRequirements_LowHorizontalResolution + Environment.NewLine;
            }

            if (result != ApplicationReqirementsErrorCode.None)
                message += StringResources.ApplicationRequirements_Question;
            return result;
        }

        /// <summary>The version of the OpenGL the process loads (a software one in safe mode); 0.0 when none answers.</summary>
        private static Version getOpenGlVersion()
        {
            try
            {
                using (var window = new OpenTK.NativeWindow())
                using (var context = new GraphicsContext(GraphicsMode.Default, window.WindowInfo))
                {
                    context.MakeCurrent(window.WindowInfo);
                    context.LoadAll();
                    return Version.Parse(GL.GetString(StringName.Version).Split(' ')[0]);
                }
            }
            catch (Exception)
            {
                return new Version(0, 0);
            }
        }
    }
}
