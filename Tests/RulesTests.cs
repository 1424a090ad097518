// 044's rules and macro model: a macro with conditions, rules and actions written to XML and read back.
using System;
using System.IO;
using System.Xml;
using CommonNotification;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ru.NVRBL;
using NUnit.Framework;

namespace Tests
{
    [TestFixture]
    public class RulesTests
    {
        static Macro MakeMacro()
        {
            var macro = new Macro { Name = "night" };
            macro.Conditions.Add(0, new TimezoneMacroCondition { TimezoneId = Guid.NewGuid(), BoundaryCase = TimezonesBoundary.Ending });
            var wait = new MacroWaitRule { Timeout = TimeSpan.FromSeconds(30) };
            wait.EventRules.Add(0, new MacroActionRule { Action = new SwitchRelayAction { Relay = "hosts/N/DeviceIpint.1/StateControl.relay0:0", Effect = StateControlSwitch.On } });
            macro.EventRules.Add(0, wait);
            macro.EventRules.Add(1, new MacroActionRule { Action = new GuiAction { Data = "<show/>", CancelData = "" } });
            return macro;
        }

        static Macro RoundTrip(Macro macro)
        {
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
            {
                writer.WriteStartElement("Macro");
                macro.DumpDataToXml(writer);
                writer.WriteEndElement();
            }
            var read = new Macro();
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                reader.ReadStartElement("Macro");
                read.TakeDataFromXml(reader);
            }
            return read;
        }

        [Test]
        public void MacroReadBackFromXmlIsEqual()
        {
            var macro = MakeMacro();
            Assert.IsTrue(Macro.AreEqual(macro, RoundTrip(macro)));
        }

        [Test]
        public void DetectorConditionWithFiltersReadBackFromXmlIsEqual()
        {
            var macro = MakeMacro();
            macro.Conditions.Add(1, new DetectorMacroCondition { EventType = "plateRecognized", Source = "hosts/N/AVDetector.1/EventSupplier",
                Details = new[] { new SpecialFilter { Key = "plate", Value = "A123" } } });
            Assert.IsTrue(Macro.AreEqual(macro, RoundTrip(macro)));
        }

        [Test]
        public void DetectorConditionWithARangeFilterReadBackUnderACommaCultureIsEqual()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("ru-RU");
            try
            {
                var macro = MakeMacro();
                macro.Conditions.Add(1, new DetectorMacroCondition { EventType = "objectSpeed", Source = "hosts/N/AVDetector.1/EventSupplier",
                    Details = new[] { new SpecialFilter { Key = "speed", Value = Tuple.Create(1.5, 2.5) } } });
                Assert.IsTrue(Macro.AreEqual(macro, RoundTrip(macro)));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Test]
        public void ChangedActionMakesMacrosDiffer()
        {
            var macro = MakeMacro();
            var other = RoundTrip(macro);
            ((SwitchRelayAction)((MacroActionRule)((MacroWaitRule)other.EventRules[0]).EventRules[0]).Action).Effect = StateControlSwitch.Off;
            Assert.IsFalse(Macro.AreEqual(macro, other));
        }

        [Test]
        public void MacroWithAnAlertActionOfNoArchiveIsCopiedAndCloned()
        {
            var macro = new Macro { Name = "alert" };
            macro.EventRules.Add(0, new MacroActionRule { Action = new GenerateAlertAction { Zone = "z" } });
            Assert.IsTrue(Macro.AreEqual(macro, (Macro)macro.Clone()));
        }

        [Test]
        public void MacroWithAPlateConditionReadBackFromXmlIsEqual()
        {
            var macro = MakeMacro();
            macro.Conditions.Add(1, new PlateMacroCondition { Camera = "hosts/N/DeviceIpint.1/SourceEndpoint.video:0:0", Objects = new[] { Guid.NewGuid() } });
            Assert.IsTrue(Macro.AreEqual(macro, RoundTrip(macro)));
        }

        [Test]
        public void MacroWithARecordActionWithoutArchiveIsClonedEqual()
        {
            var macro = MakeMacro();
            macro.EventRules.Add(2, new MacroActionRule { Action = new RecordMultimediaAction { Camera = "hosts/N/DeviceIpint.1/SourceEndpoint.video:0:0" } });
            Assert.IsTrue(Macro.AreEqual(macro, (Macro)macro.Clone()));
        }

        [Test]
        public void MacroWithAConfigureAndAnEmailActionIsClonedEqual()
        {
            var macro = MakeMacro();
            macro.EventRules.Add(2, new MacroActionRule { Action = new ConfigureAction { Configurable = "hosts/N/DeviceIpint.1",
                Properties = new garvito.ngp.BusinessLayer.RuleAction.IProperty[] { new ConfigureAction.Property { Name = "fps", Value = 25 } } } });
            macro.EventRules.Add(3, new MacroActionRule { Action = new SendEmailAction { Recipients = new[] { "guard@example.com" } } });
            Assert.IsTrue(Macro.AreEqual(macro, (Macro)macro.Clone()));
        }

        [Test]
        public void MacroWithActionsWhoseStringsAreNotSetIsCopiedAndCloned()
        {
            // as the rule editor's models build them when a string is not given
            var macro = new Macro { Name = "unset" };
            macro.EventRules.Add(0, new MacroActionRule { Action = new SendSMSAction() });
            macro.EventRules.Add(1, new MacroActionRule { Action = new GuiAction { Data = null, CancelData = null } });
            macro.EventRules.Add(2, new MacroActionRule { Action = new ArmStateAction { Zone = null } });
            macro.EventRules.Add(3, new MacroActionRule { Action = new MMExportAction { ExportAgent = null, Camera = null, Archive = null } });
            macro.EventRules.Add(4, new MacroActionRule { Action = new SwitchRelayAction() });
            macro.EventRules.Add(5, new MacroActionRule { Action = new SinkAudioNotificationAction() });
            foreach (var copy in new[] { new Macro(macro), (Macro)macro.Clone() })
            {
                Assert.IsNull(((SendSMSAction)((MacroActionRule)copy.EventRules[0]).Action).Notifier);
                Assert.IsNull(((GuiAction)((MacroActionRule)copy.EventRules[1]).Action).Data);
                Assert.IsNull(((ArmStateAction)((MacroActionRule)copy.EventRules[2]).Action).Zone);
                Assert.IsNull(((MMExportAction)((MacroActionRule)copy.EventRules[3]).Action).Camera);
                Assert.IsNull(((SwitchRelayAction)((MacroActionRule)copy.EventRules[4]).Action).Relay);
                Assert.IsNull(((SinkAudioNotificationAction)((MacroActionRule)copy.EventRules[5]).Action).SinkEndpoint);
                Assert.IsTrue(Macro.AreEqual(macro, copy));
            }
        }

        [Test]
        public void LogicConfigsWithTheSameMacroAccessListsAreEqual()
        {
            NvrLogicConfig a = new NvrLogicConfig(), b = new NvrLogicConfig();
            Assert.IsTrue(a.Equals(b));
            a.MacroACL[Guid.Empty] = new System.Collections.Generic.List<Tuple<Guid, Guid>> { Tuple.Create(Guid.Empty, Guid.Empty) };
            Assert.IsFalse(a.Equals(b));
        }
    }
}
