/*
 * Stand-in for OpenTK's WinForms control GLControl (the OpenTK.GLControl package, which no registry
 * here serves; OpenTK itself is the real package), which 051's OpenGL step creates to ask the
 * driver its OpenGL version. Only what the step uses: once the control's handle is created, an
 * OpenGL context of this machine's driver is current on the creating thread, until the control is
 * disposed. The context is made on a hidden window of OpenTK's own, not on the control's window:
 * drawing into the control is not served.
 */
using System;
using System.Windows.Forms;
using OpenTK.Graphics;

namespace OpenTK
{
    public class GLControl : UserControl
    {
        private NativeWindow _window;
        private GraphicsContext _context;

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            _window = new NativeWindow();
            _context = new GraphicsContext(GraphicsMode.Default, _window.WindowInfo);
            _context.MakeCurrent(_window.WindowInfo);
            _context.LoadAll();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_context != null) _context.Dispose();
                if (_window != null) _window.Dispose();
                _context = null;
                _window = null;
            }
            base.Dispose(disposing);
        }
    }
}
