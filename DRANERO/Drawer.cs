/*
 * Renders monitor output into a GL control on a periodic timer. Once started, a thread-pool timer
 * fires every 40 ms and queues Draw onto the control's thread with BeginInvoke. Draw asks the
 * monitor container to render and hands app and text result buffers to collectors keyed by
 * viewport number. It then draws each video result as a textured quad, with rectangle and bar
 * overlays taken from collectors stored under keys offset by 100 and 150. One lock object guards
 * the mutable state, and Layout, GetTexture, Progress, Draw and Dispose all take it. Changing the
 * layout regenerates the texture names, sized by the layout manager's view count.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using garvito.ngp.Common.Logging;
using garvito.ngp.mmss.Monitor;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace DRANERO
{
    internal class Drawer : IDisposable
    {
        /// <summary>
        /// The lock is re-entrant on one thread, so Layout and Dispose can call DestroyTextures and
        /// InitTextures, which take it again.
        /// </summary>
        private readonly object _lockThis = new object();

        private IMonitorContainer _monitor;
        private GlMonitorControl _glMonitor;
        private LayoutManager _layoutManager;
        private int _layout;

        /// <summary>
        /// Keys run from 100 to 149 for routing, and drawing looks them up as 100 + video viewport;
        /// the svol map uses keys above 149 and 150 + viewport, and text lookups use 200 +
        /// viewport.
        /// </summary>
        private Dictionary<int, IAppDataCollector<VmdaObject>> _vmdaCollectors;
        private Dictionary<int, IAppDataCollector<ScalarObject>> _svolCollectors;
        private Dictionary<int, ISimpleDataCollector<TextObject>> _textCollectors;

        /// <summary>
        /// RGBA rows with alpha 0.25, so overlay rectangles blend translucently; they are indexed
        /// by object id modulo 6, e.g. id 8 gives row 2, blue.
        /// </summary>
        private readonly double[][] _colorRing = { 
                                                     new [] { 1.0, 0.0, 0.0, 0.25 }, new [] { 0.0, 1.0, 0.0, 0.25 },
                                                     new [] { 0.0, 0.0, 1.0, 0.25 }, new [] { 1.0, 1.0, 0.0, 0.25 },
                                                     new [] { 1.0, 0.0, 1.0, 0.25 }, new [] { 0.0, 1.0, 1.0, 0.25 } 
                                                 };

        /// <summary>
        /// Texture target that video results must report; it becomes the rectangle target when the
        /// driver's extension string lists the ARB rectangle extension.
        /// </summary>
        private TextureTarget _texType;
        /// <summary>
        /// One texture name per view of the current layout; null after DestroyTextures.
        /// </summary>
        private uint[] _textures;

        private System.Threading.Timer _timer;
        private ProgressController _progress;

        private bool _disposed;

        public Drawer(IMonitorContainer monitor, GlMonitorControl glMonitor, LayoutManager layoutManager)
        {
            _monitor = monitor;
            _glMonitor = glMonitor;
            _layoutManager = layoutManager;
            _vmdaCollectors = new Dictionary<int, IAppDataCollector<VmdaObject>>();
            _svolCollectors = new Dictionary<int, IAppDataCollector<ScalarObject>>();
            _textCollectors = new Dictionary<int, ISimpleDataCollector<TextObject>>();

            InitTextures();

            // With no due time given the timer stays idle until Start; the callback runs on the
            // thread pool, so BeginInvoke moves Draw onto the control's thread for the GL calls.
            _timer = new System.Threading.Timer(state =>
                {
                    _glMonitor.BeginInvoke(new AsyncHandler(Draw));
                });
        }

        #region Public Methods

        /// <summary>
        /// Assigning the current value returns early so textures are not recreated; any other value
        /// deletes the old names and generates a set sized for the new layout.
        /// </summary>
        public int Layout
        {
            get { lock (_lockThis) { return _layout; } }
            set
            {
                lock (_lockThis)
                {
                    if (value == _layout)
                        return;
                    _layout = value;
                    DestroyTextures();
                    InitTextures();
                }
            }
        }

        public void Start()
        {
            // First tick at once, then every 40 ms, i.e. 25 frames per second.
            _timer.Change(TimeSpan.Zero, TimeSpan.FromMilliseconds(40));
        }

        public void Stop()
        {
            // Infinite due time and period suspend the timer without disposing it, so Start can
            // resume it.
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// The index must be below the current layout's view count.
        /// </summary>
        public uint GetTexture(int index)
        {
            lock (_lockThis)
            {
                return _textures[index];
            }
        }

        /// <summary>
        /// Clears colour and depth of the back buffer and swaps it to the front, leaving a blank
        /// control; Dispose calls it.
        /// </summary>
        public void Clean()
        {
            GL.DrawBuffer(DrawBufferMode.Back);
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
            _glMonitor.SwapBuffers();
        }

        /// <summary>
        /// Returns the live dictionary, which Draw reads on every frame.
        /// </summary>
        public IDictionary<int, IAppDataCollector<VmdaObject>> VmdaCollectors
        {
            get
            {
                return _vmdaCollectors;
            }
        }

        public IDictionary<int, IAppDataCollector<ScalarObject>> SvolCollectors
        {
            get
            {
                return _svolCollectors;
            }
        }

        public IDictionary<int, ISimpleDataCollector<TextObject>> TextCollectors
        {
            get
            {
                return _textCollectors;
            }
        }

        /// <summary>
        /// A different controller disposes the one it replaces; null just disposes the current one.
        /// The first frame with any result disposes it too, through DestroyProgress.
        /// </summary>
        public ProgressController Progress
        {
            set
            {
                lock (_lockThis)
                {
                    if (_progress == value)
                        return;
                    if (_progress != null)
                        _progress.Dispose();
                    _progress = value;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Safe to call repeatedly: after the first call the field is null and the method returns
        /// at once.
        /// </summary>
        private void DestroyProgress()
        {
            lock (_lockThis)
            {
                if (_progress == null)
                    return;
                _progress.Dispose();
                _progress = null;
            }
        }

        /// <summary>
        /// The extension query is queued to the control's thread, while the array and GenTextures
        /// run on the calling thread under the lock.
        /// </summary>
        private void InitTextures()
        {
            lock (_lockThis)
            {
                _glMonitor.BeginInvoke(new AsyncHandler(() =>
                    {
                            _texType = TextureTarget.Texture2D;
                            if (GL.GetString(StringName.Extensions).IndexOf("GL_ARB_texture_rectangle") >= 0)
                            {
                                _texType = TextureTarget.TextureRectangle;
                            }
                    }));
                _textures = new uint[_layoutManager.GetViewCount(_layout)];
                GL.GenTextures(_textures.Length, _textures);
            }
        }

        /// <summary>
        /// Callers must run InitTextures before GetTexture is valid again.
        /// </summary>
        private void DestroyTextures()
        {
            lock (_lockThis)
            {
                GL.DeleteTextures(_textures.Length, _textures);
                _textures = null;
            }
        }

        /// <summary>
        /// The disposed check keeps invocations already queued by the timer from drawing after
        /// Dispose. The buffer is swapped only when DoDraw drew video, so other frames leave the
        /// previous picture on screen.
        /// </summary>
        private void Draw()
        {
            lock (_lockThis)
            {
                if (_disposed)
                    return;

                GL.DrawBuffer(DrawBufferMode.Back);

                if (DoDraw())
                    _glMonitor.SwapBuffers();                
            }        
        }

        private bool DoDraw()
        {
            // Identity matrices are loaded before the monitor renders so it starts from a known
            // transform.
            GL.MatrixMode(MatrixMode.Modelview);
            GL.LoadIdentity();
            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadIdentity();
            
            _monitor.Render();

            // With no results of any kind, nothing is routed, progress stays, and no swap happens.
            if (_monitor.ResultsVideo.Length + _monitor.ResultsAppData.Length + _monitor.ResultsTextData.Length == 0)
                return false;

            DestroyProgress();

            // Text results go to the collector stored under the same viewport number. Viewports
            // without one are skipped, and Update failures are logged so one bad buffer does not
            // abort the frame.
            foreach(var r in _monitor.ResultsTextData)
            {
                ISimpleDataCollector<TextObject> collector;
                if (_textCollectors.TryGetValue(r.Viewport, out collector))
                {
                    try
                    {
                        collector.Update(r.DataPtr, r.Length);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }
                }
            }

            foreach (var r in _monitor.ResultsAppData)
            {
                // Routing by number range: 150 and above go to svol collectors, 100 to 149 to vmda
                // collectors, and anything lower is ignored. E.g. 152 feeds the svol collector
                // later drawn over video viewport 2.
                if (r.Viewport > 149)
                {
                    IAppDataCollector<ScalarObject> collector;
                    if (_svolCollectors.TryGetValue(r.Viewport, out collector))
                    {
                        try
                        {
                            collector.Update(r.DataPtr, r.Length);
                        }
                        catch (Exception e)
                        {
                            Log.Error(e);
                        }
                    }
                }
                else if (r.Viewport > 99)
                {
                    IAppDataCollector<VmdaObject> collector;
                    if (_vmdaCollectors.TryGetValue(r.Viewport, out collector))
                    {
                        try
                        {
                            collector.Update(r.DataPtr, r.Length);
                        }
                        catch (Exception e)
                        {
                            Log.Error(e);
                        }
                    }
                }
            }
 
            int width = _glMonitor.Width;
            int height = _glMonitor.Height;
            GL.Viewport(0, 0, width, height);

            GL.MatrixMode(MatrixMode.Projection);
            // Field of view in radians, aspect 0.5625 (9/16), near plane 7 and far plane 12.
            Matrix4 mat = Matrix4.CreatePerspectiveFieldOfView(0.3488889f, 0.5625f, 7.0f, 12.0f);
            GL.LoadMatrix(ref mat);

            GL.MatrixMode(MatrixMode.Modelview);
            GL.LoadIdentity();
            // Vertices at z -1 end up at -11 in eye space, inside the 7 to 12 depth range;
            // overlays at -0.91 and -0.9 lie nearer than the video.
            GL.Translate(0.0f, -0.5f, -10.0f);

            GL.ActiveTexture(TextureUnit.Texture0);
            // Only colour is cleared here, not depth.
            GL.Clear(ClearBufferMask.ColorBufferBit);

            bool gotVideoData = false;
            foreach (var r in _monitor.ResultsVideo)
            {
                gotVideoData = true;
                // Pixel geometry is mapped around a centre of width/2 and height/3. For a 1280x720
                // control, dw=640 and dh=240; a view at (0,0) of 640x360 gives x1=-1, x2=0, y1=-1,
                // y2=0.5.
                LayoutManager.ViewPosition pos = _layoutManager.GetViewGeometry(_layout, r.Viewport, width, height);
                float dw = width / 2.0f;
                float dh = height / 3.0f;
                float x1 = (float)(pos.x - dw) / dw;
                float y1 = (float)(pos.y - dh) / dh;
                float x2 = (float)(pos.x + pos.w - dw) / dw;
                float y2 = (float)(pos.y + pos.h - dh) / dh;
                float w = x2 - x1;
                float h = y2 - y1;
                // The exception leaves DoDraw and Draw, and the lock is released as it unwinds.
                if (r.TexTarget != (uint)_texType)
                    throw new Exception(".NET ans C++ use mismatching texture types");
                GL.Enable(_texType);
                GL.BindTexture(_texType, r.TexId);

                GL.Begin(BeginMode.Quads);
                GL.Color4(1.0, 1.0, 1.0, 1.0);
                GL.TexCoord2(0, 0);
                GL.Vertex3(x1, y1, -1);
                // TexSize turns pixel extents into texture coordinates suited to the active
                // target.
                GL.TexCoord2(TexSize(r.Width), 0);
                GL.Vertex3(x2, y1, -1);
                GL.TexCoord2(TexSize(r.Width), TexSize(r.Heigth));
                GL.Vertex3(x2, y2, -1);
                GL.TexCoord2(0, TexSize(r.Heigth));
                GL.Vertex3(x1, y2, -1);
                GL.End();

                IAppDataCollector<VmdaObject> vmdaVollector;
                IAppDataCollector<ScalarObject> svolVollector;
                ISimpleDataCollector<TextObject> textVollector;
                // Texturing is turned off so the quads take flat colours, and SrcAlpha blending
                // makes the 0.25 alpha visible.
                if (_vmdaCollectors.TryGetValue(100 + r.Viewport, out vmdaVollector))
                {
                    GL.Disable(_texType);
                    GL.Enable(EnableCap.AlphaTest);
                    GL.Enable(EnableCap.Blend);
                    GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);

                    GL.Begin(BeginMode.Quads);
                    foreach (var o in vmdaVollector.Objects)
                    {
                        GL.Color4(_colorRing[o.id % _colorRing.Length]);
                            
                        // Object edges are fractions of the view: left and right scale across w
                        // from x1, while top and bottom are measured down from y2, so top 0 is the
                        // view's top edge.
                        GL.Vertex3(x1 + w * o.left, y2 - h * o.top, -0.91f);
                        GL.Vertex3(x1 + w * o.right, y2 - h * o.top, -0.91f);
                        GL.Vertex3(x1 + w * o.right, y2 - h * o.bottom, -0.91f);
                        GL.Vertex3(x1 + w * o.left, y2 - h * o.bottom, -0.91f);

                        // When an HSV value is present, an opaque strip 2% of the view height is
                        // drawn just below the rectangle's bottom edge.
                        if (o.hsv != null)
                        {
                                byte r1, g1, b1;
                                HsvToRgb(o.hsv.Value.H, o.hsv.Value.S, o.hsv.Value.V, out r1, out g1, out b1);
                                GL.Color4(r1, g1, b1, (byte) 255);
                                GL.Vertex3(x1 + w*o.left, y2 - h*o.bottom - h*0.02f, -0.91f);
                                GL.Vertex3(x1 + w*o.right, y2 - h*o.bottom - h*0.02f, -0.91f);
                                GL.Vertex3(x1 + w*o.right, y2 - h*o.bottom, -0.91f);
                                GL.Vertex3(x1 + w*o.left, y2 - h*o.bottom, -0.91f);
                            }
                        }
                    
                    GL.End();
                }

                // Each object becomes a bar 0.01 wide at x1 + 0.01 + 0.01·id, rising value/200
                // from y1, red at the top and green at the bottom. E.g. id 3, value 100 spans
                // x1+0.04 to x1+0.05 and reaches y1+0.5.
                if (_svolCollectors.TryGetValue(150 + r.Viewport, out svolVollector))
                {
                    GL.Disable(_texType);
                    GL.Enable(EnableCap.AlphaTest);
                    GL.Enable(EnableCap.Blend);
                    GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);

                    GL.Begin(BeginMode.Quads);

                    {
                        const float w1 = 0.01f;
                        const float h1 = 0.01f;

                        foreach (var o in svolVollector.Objects)
                        {
                            GL.Color4(Color.Red);
                            GL.Vertex3(x1 + 0.01 + h1 * o.id, y1 + o.value / 200.0, -0.9f);
                            GL.Vertex3(x1 + 0.01 + h1 * o.id + w1, y1 + o.value / 200.0, -0.9f);
                            GL.Color4(Color.Green);
                            GL.Vertex3(x1 + 0.01 + h1 * o.id + w1, y1, -0.9f);
                            GL.Vertex3(x1 + 0.01 + h1 * o.id, y1, -0.9f);
                        }
                    }

                    GL.End();
                }
                
                _textCollectors.TryGetValue(200 + r.Viewport, out textVollector);
            }

            // True once at least one video result was drawn, which is what allows Draw to swap.
            return gotVideoData;
        }

        /// <summary>
        /// Rectangle textures take pixel coordinates unchanged, e.g. 300 stays 300; a 2D texture
        /// takes a fraction of the padded size, e.g. 300/512 ≈ 0.586.
        /// </summary>
        private float TexSize(int size)
        {
            if (TextureTarget.TextureRectangle == _texType)
                return size;
            return (float)size / CeilToPowerOf2(size);
        }

        /// <summary>
        /// Powers of two return unchanged; otherwise the highest set bit is smeared into every
        /// lower bit and 1 is added. E.g. 300 becomes 511, then 512.
        /// </summary>
        private static int CeilToPowerOf2(int x)
        {
            if ((x & (x - 1)) == 0)
                return x;
            x |= x >> 1;
            x |= x >> 2;
            x |= x >> 4;
            x |= x >> 8;
            x |= x >> 16;
            return x + 1;
        }

        /// <summary>
        /// Hue is in degrees and wrapped into [0,360); S and V are on a 0 to 1 scale. V≤0 gives
        /// black and S≤0 gives grey. hf/60 picks the sextant i and the fraction f. E.g. H=90, S=1,
        /// V=1 gives i=1, f=0.5, qv=0.5, so RGB = 127,255,0.
        /// </summary>
        private static void HsvToRgb(double h, double S, double V, out byte r, out byte g, out byte b)
        {
            var H = h;
            while (H < 0) H += 360;
            while (H >= 360) H -= 360;
            double R, G, B;
            if (V <= 0)
            {
                R = G = B = 0;
            }
            else if (S <= 0)
            {
                R = G = B = V;
            }
            else
            {
                var hf = H / 60.0;
                var i = (int)Math.Floor(hf);
                var f = hf - i;
                var pv = V * (1 - S);
                var qv = V * (1 - S * f);
                var tv = V * (1 - S * (1 - f));
                switch (i)
                {
                    case 0:
                        R = V;
                        G = tv;
                        B = pv;
                        break;
                    case 1:
                        R = qv;
                        G = V;
                        B = pv;
                        break;
                    case 2:
                        R = pv;
                        G = V;
                        B = tv;
                        break;
                    case 3:
                        R = pv;
                        G = qv;
                        B = V;
                        break;
                    case 4:
                        R = tv;
                        G = pv;
                        B = V;
                        break;
                    case 5:
                        R = V;
                        G = pv;
                        B = qv;
                        break;
                    case 6:
                        R = V;
                        G = tv;
                        B = pv;
                        break;
                    case -1:
                        R = V;
                        G = pv;
                        B = qv;
                        break;
                    default:
                        R = G = B = V;
                        break;
                }
            }

            // Negative channels become 0; otherwise the value is scaled by 255 and masked to its
            // low 8 bits, so 1.0 gives 255.
            r = (byte)((R < 0) ? 0 : ((int)(R * 255.0) & 255));
            g = (byte)((G < 0) ? 0 : ((int)(G * 255.0) & 255));
            b = (byte)((B < 0) ? 0 : ((int)(B * 255.0) & 255));
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Stops and disposes the timer, blanks the display, deletes the textures and disposes
        /// progress. It then sets the flag that makes Draw invocations already queued return at
        /// once.
        /// </summary>
        public void Dispose()
        {
            lock (_lockThis)
            {
                Stop();
                Clean();
                _timer.Dispose();
                DestroyTextures();
                DestroyProgress();
                _disposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Parameterless delegate passed to the control's BeginInvoke.
        /// </summary>
        private delegate void AsyncHandler();
    }
}
