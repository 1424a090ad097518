/*
 * Round-trips the automatic rules of the first camera in the test domain. It builds a macro with
 * one active detector condition and three GUI-action event rules, then stores it through an
 * AutomaticRulesTrigger. It reads the rules back and asserts that both macros are equal. The
 * finally block sets the rules to null, so the camera's rules are cleared whether the check passes
 * or fails.
 */
using System;
using NUnit.Framework;
using garvito.ngp.BusinessLayer.Impl;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    [TestFixture()]
    public class TestAutoRules
    {
        [Test]
        public void Simple()
        {
            Assert.IsNotNull(Testing.Utils.RootContainer);

            // try to read from/store into testing database
            // select first camera
            var cam = FindCamera();
            Assert.IsNotNull(cam);

            // The camera's name fills both of the first two arguments, and the same name is passed
            // below as zone and source to MakeEmptyRules.
            var at = new AutomaticRulesTrigger(cam.Name, cam.Name, string.Empty, cam.Host);

            try
            {
                var macro = MakeEmptyRules(cam.Name, cam.Name, string.Empty);

                ((System.Collections.Generic.IDictionary<ushort, object>)macro.EventRules).Add((ushort)EventType.AlertEventInput, (object)MakeGuiAction());
                ((System.Collections.Generic.IDictionary<ushort, object>)macro.EventRules).Add((ushort)EventType.AlertEventWeakening, (object)MakeGuiAction());
                ((System.Collections.Generic.IDictionary<ushort, object>)macro.EventRules).Add((ushort)EventType.AlertEventLost, (object)MakeGuiAction());

                at.SetAutomaticRules(macro);

                // make immediate shared store.
                ISharedConfig cfg;
                // This get/set pair must stay between SetAutomaticRules and GetAutomaticRules. The
                // config is fetched and handed straight back unchanged, with false as the second
                // argument.
                Testing.Utils.Root.Domain.GetSharedConfig(out cfg);
                Testing.Utils.Root.Domain.SetSharedConfig(cfg, false);

                var macro2 = at.GetAutomaticRules();

                Assert.IsTrue(garvito.ngp.BusinessLayer.Impl.Macro.AreEqual(macro, macro2));
            }
            catch (Exception ex)
            {
                // A failed Assert.IsTrue also lands here, because NUnit's assertion exception is
                // an Exception, so it is re-raised with only its message.
                Assert.Fail(ex.Message);
            }
            finally
            {
                at.SetAutomaticRules(null);
            }
        }

        private static IMacroActionRule MakeGuiAction()
        {
            IMacroActionRule mar = new MacroActionRule();
            var ga = new GuiAction();
            ga.Id = Guid.NewGuid();
            mar.Action = ga;
            return mar;
        }

        /// <summary>
        /// Yields the first camera enumerated, or null when the domain or its cameras are absent,
        /// which makes Simple fail at its IsNotNull check.
        /// </summary>
        private Camera FindCamera()
        {
            var domain = Testing.Utils.Root;
            if (domain != null && domain.Domain != null)
            {
                foreach (var cam in domain.Domain.Cameras)
                {
                    return (Camera)cam;
                }
            }
            return null;
        }

        /// <summary>
        /// The single condition is keyed by EnumDetectorMacroOrder.AlertEventInput and requires the
        /// active alert state, and the mode is limited to armed zones.
        /// </summary>
        private IMacro MakeEmptyRules(string zone, string source, string eventType)
        {
            IMacro m = new Macro();
            m.Name = "test macro";
            m.Id = Guid.NewGuid();

            var mode = new AutoruleMacroMode();
            mode.Zone = zone;
            mode.OnlyIfArmed = true;
            m.Mode = mode;

            var c1 = new DetectorMacroCondition();
            c1.EventType = eventType;
            c1.Source = source;
            c1.State = garvito.ru.MMSS.EAlertState.alsActive;
            ((System.Collections.Generic.IDictionary<ushort, object>)m.Conditions).Add((ushort)EnumDetectorMacroOrder.AlertEventInput, (object)c1);

            return m;
        }
    }
}
