using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using NUnit.Framework;
using garvito.ngp.Common;
using garvito.ngp.mmss.Monitor;

namespace Tests
{
    /// <summary>021 garvito.ngp.mmss.Monitor: the fake monitor container and the overlay decoders.</summary>
    [TestFixture]
    public class MonitorTests
    {
        static void Str(BinaryWriter w, string s) { var b = Encoding.UTF8.GetBytes(s); w.Write((ushort)b.Length); w.Write(b); }

        /// <summary>An app-data frame of vmda objects (id, appeared, box); a keyframe carries the schema.</summary>
        static byte[] VmdaFrame(bool keyframe, params object[][] objects)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            string[] names = { "objectId", "appeared", "left", "top", "right", "bottom" };
            w.Write((ushort)0); w.Write((sbyte)(keyframe ? 1 : 0)); Str(w, "vmda"); w.Write(1UL);
            if (keyframe)
            {
                w.Write((ushort)1); w.Write(7u); Str(w, "vmda_object"); w.Write((ushort)names.Length);
                for (int i = 0; i < names.Length; i++) { w.Write((uint)i); Str(w, names[i]); w.Write((byte)(i == 0 ? 3 : i == 1 ? 1 : 5)); }
            }
            w.Write((ushort)objects.Length);
            foreach (var o in objects)
            {
                w.Write((uint)(int)o[0]); w.Write(7u); w.Write((ushort)names.Length);
                w.Write(0u); w.Write((byte)3); w.Write((int)o[0]);
                w.Write(1u); w.Write((byte)1); w.Write((sbyte)((bool)o[1] ? 1 : 0));
                for (int k = 0; k < 4; k++) { w.Write((uint)(2 + k)); w.Write((byte)5); w.Write(0.1 * (k + 1)); }
            }
            return ms.ToArray();
        }

        static void Update(IDataCollector collector, byte[] data)
        {
            IntPtr buf = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, buf, data.Length);
            collector.Update(buf, data.Length);
            Marshal.FreeHGlobal(buf);
        }

        [Test]
        public void TheFakeMonitorRendersItsOverlaySamplesIntoTheDecoders()
        {
            string samples = Path.GetTempFileName();
            using (var w = new BinaryWriter(File.Create(samples)))
            {
                byte[] vmda = VmdaFrame(true, new object[] { 1, true }, new object[] { 2, true });
                w.Write((byte)1); w.Write(100); w.Write(0u); w.Write((uint)vmda.Length); w.Write(vmda);
                var text = new MemoryStream();
                var t = new BinaryWriter(text);
                t.Write(5u); t.Write(Encoding.UTF8.GetBytes("CAM 1"));
                t.Write(0.1); t.Write(0.2); t.Write(0.5); t.Write(0.1); t.Write(1.0); t.Write((uint)0x00FF0001);
                Str(t, "DejaVu Sans"); t.Write(0u); t.Write(12.0); t.Write((ushort)0);
                w.Write((byte)2); w.Write(0); w.Write(0u); w.Write((uint)text.Length); w.Write(text.ToArray());
            }
            Environment.SetEnvironmentVariable("MMCLIENT_MONITOR_SAMPLES", samples);
            var vmdaObjects = AppDataCollectorFactory.CreateVmdaCollector();
            var textObject = AppDataCollectorFactory.CreateTextCollector();

            using (var monitor = new MonitorContainer(new CorbaRoot("iiop:1.2@localhost:20111", null, "OFF"), null))
            {
                monitor.Render();

                Assert.That(monitor.Controller.GetType().Name, Is.EqualTo("FakeMonitorController"));
                foreach (var r in monitor.ResultsAppData)
                    vmdaObjects.Update(r.DataPtr, r.Length);
                foreach (var r in monitor.ResultsTextData)
                    textObject.Update(r.DataPtr, r.Length);
                Assert.That(vmdaObjects.Objects.Select(o => o.id), Is.EquivalentTo(new[] { 1, 2 }));
                Assert.That(vmdaObjects.Objects.First().right, Is.EqualTo(0.3).Within(1e-9));
                Assert.That(textObject.Object.sampleText, Is.EqualTo("CAM 1"));
                Assert.That(textObject.Object.format.position.Y, Is.EqualTo(0.2f));
                Assert.That(monitor.LastRenderedSampleTime(100).Key, Is.EqualTo(TimestampQword.Convert(DateTime.Now)).Within(60000UL));
            }
        }

        [Test]
        public void ADeltaFrameChangesTheObjectsAndAKeyframeReplacesThem()
        {
            var collector = AppDataCollectorFactory.CreateVmdaCollector();
            Update(collector, VmdaFrame(true, new object[] { 1, true }, new object[] { 2, true }));

            Update(collector, VmdaFrame(false, new object[] { 1, false }, new object[] { 3, true }));
            Assert.That(collector.Objects.Select(o => o.id), Is.EquivalentTo(new[] { 2, 3 }));

            Update(collector, VmdaFrame(true, new object[] { 4, true }));
            Assert.That(collector.Objects.Select(o => o.id), Is.EquivalentTo(new[] { 4 }));
        }

        [Test]
        public void AHostWithAColonAndNoPortAfterItKeepsThePort()
        {
            string host = "fe80::1";
            int port = 20111;
            MonitorContainer.NormalizeHostAndPort(ref host, ref port);
            Assert.That(new object[] { host, port }, Is.EqualTo(new object[] { "FE80::1", 20111 }));
        }
    }
}
