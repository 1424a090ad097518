/*
 * Records the OpenGL version string reported by the graphics driver in OpenGLVersion.txt in the
 * report folder.
 */
using System.IO;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.SupportTool.Resources;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace DRAREREX.LanriNix.Support.Operations
{
    public class CollectOpenGlVersion : AbstractOperation
    {
        public CollectOpenGlVersion()
        {
            Description = StringResources.CollectOpenGLVersion_Desc;
        }

        protected override bool ExecuteOperation()
        {
            using (var control = new GLControl())
            {
                // Creating the control gives it a window and a GL context; GL.GetString needs a
                // current context to answer.
                control.CreateControl();
                var versionInfo = GL.GetString(StringName.Version);
                File.WriteAllText(Path.Combine(Locations.ReportFolder, "OpenGLVersion.txt"), versionInfo);
            }
            return true;
        }
    }
}
