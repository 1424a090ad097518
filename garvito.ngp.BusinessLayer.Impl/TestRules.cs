/*
 * NUnit tests that store, read back, clear and reload per-timezone automatic rule macros through a
 * zone's AutoRules, against a live configuration reached via Testing.Utils. Setup removes every
 * production timezone and registers the four shared timezones in one transaction. Each test then
 * binds macros built by the helper factories, compares them with Macro.AreEqual, and unbinds or
 * clears what it set. Teardown removes all rules, disposes the zone and repeats the timezone
 * cleanup, so the tests do not rely on each other's order.
 */
using NUnit.Framework;
using System;
using System.Collections.Generic;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Common.Sponsor.Exceptions;
using Global = garvito.ngp.BusinessLayer.Global;
using BLImplGlobal = garvito.ngp.BusinessLayer.Impl.Global;
using ConfiguratorInterface;
using GuiClient;
using garvito.ngp.Component;
using CommonNotification;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.RuleAction;
using GuiAction = garvito.ngp.BusinessLayer.Impl.GuiAction;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using garvito.ru.NVRBL;
using Zone = garvito.ngp.BusinessLayer.Impl.Zone;


[TestFixture]
public class TestRules
{
    /// <summary>
    /// Timezone built from a default Start and the spans one hour and zero; its Id keys the macros
    /// bound in TestItem and TestClear.
    /// </summary>
    private static readonly Global.TimezoneBasic tz
        = new Global.TimezoneBasic(new Global.Start(), TimeSpan.FromHours(1), TimeSpan.Zero);
    /// <summary>
    /// Default-constructed timezones whose Ids serve as distinct binding keys; being static, the
    /// same instances are registered again by Setup before every test.
    /// </summary>
    private static readonly Global.TimezoneBasic
        a = new Global.TimezoneBasic(),
        b = new Global.TimezoneBasic(),
        c = new Global.TimezoneBasic();


    private Zone _zone;


    [Test]
    public void GuiAction()
    {
        ITimezonesAutoRules rules = _zone.AutoRules;
        IMacro macro = MakeEmptyRules(a.Id);
        // Key 0 makes the GUI action the macro's only event rule, so the round trip checks that a
        // GuiAction survives being stored.
        macro.EventRules.Add(0, MakeGuiAction());

        rules.SetRulesForTimezone(a, macro);
        IMacro retr = rules.GetRulesForTimezone(a);
        Assert.IsTrue(Macro.AreEqual(macro, retr));

        // Unbinds the macro so later tests start with no rule for a.
        rules.SetRulesForTimezone(a, null);
    }


    [Test]
    public void MultipleBindings()
    {
        ITimezonesAutoRules rules = _zone.AutoRules;
        IMacro macro = MakeRules(a.Id);
        rules.SetRulesForTimezone(a, macro);
        macro = MakeRules(b.Id);
        rules.SetRulesForTimezone(b, macro);
        macro = MakeRules(c.Id);
        rules.SetRulesForTimezone(c, macro);
        IMacro retr = rules.GetRulesForTimezone(c);
        // Each expected macro is freshly built with a new random Id, so this passes only if
        // Macro.AreEqual accepts macros whose Ids differ, and only if binding b and c left a's
        // rules untouched.
        Assert.IsTrue(Macro.AreEqual(MakeRules(c.Id), retr));
        retr = rules.GetRulesForTimezone(b);
        Assert.IsTrue(Macro.AreEqual(MakeRules(b.Id), retr));
        retr = rules.GetRulesForTimezone(a);
        Assert.IsTrue(Macro.AreEqual(MakeRules(a.Id), retr));

        rules.SetRulesForTimezone(a, null);
        rules.SetRulesForTimezone(b, null);
        rules.SetRulesForTimezone(c, null);
    }


    [Test]
    [ExpectedException(typeof(ArgumentNullException))]
    public void TestItemNull()
    {
        ITimezonesAutoRules rules = _zone.AutoRules;
        // The test passes only if this call or the next throws ArgumentNullException; the
        // assertion is reached only when neither throws.
        rules.SetRulesForTimezone(a, null);
        Assert.IsNull(rules.GetRulesForTimezone(a));
    }


    [Test]
    [ExpectedException(typeof(KeyNotFoundException))]
    public void TestItemNotFound()
    {
        ITimezonesAutoRules rules = _zone.AutoRules;
        // This timezone is never added to the manager, so the lookup is expected to throw
        // KeyNotFoundException rather than return null.
        Global.TimezoneBasic item  = new Global.TimezoneBasic(new Global.Start(), TimeSpan.Zero, TimeSpan.Zero);
        Assert.IsNull(rules.GetRulesForTimezone(item));
    }


    [Test]
    public void TestItem()
    {
        ITimezonesAutoRules rules = _zone.AutoRules;

        // Binding a macro first makes the next call replace an existing binding; this macro's mode
        // and condition name a's Id although it is bound to tz.
        rules.SetRulesForTimezone(tz, MakeRules(a.Id));

        IMacro step = MakeEmptyRules(tz.Id);
        rules.SetRulesForTimezone(tz, step);
        IMacro retrieved = rules.GetRulesForTimezone(tz);
        // The retrieved macro must match the replacement, not the first macro.
        Assert.IsTrue(Macro.AreEqual(retrieved, step));
        // The result is discarded; with no expected exception declared, the test passes only if a
        // null lookup does not throw.
        rules.GetRulesForTimezone(null);
    }


    [Test]
    public void TestClear()
    {
        ITimezonesAutoRules rules = _zone.AutoRules;

        IMacro macro = MakeRules(a.Id);
        rules.SetRulesForTimezone(a, macro);
        macro = MakeRules(b.Id);
        rules.SetRulesForTimezone(b, macro);
        macro = MakeRules(c.Id);
        rules.SetRulesForTimezone(c, macro);

        macro = MakeRules(tz.Id);
        rules.SetRulesForTimezone(tz, macro);

        // Four timezones were bound, so this one call must clear every binding, including tz.
        rules.RemoveAllRules();

        Assert.IsNull(rules.GetRulesForTimezone(a));
        Assert.IsNull(rules.GetRulesForTimezone(b));
        Assert.IsNull(rules.GetRulesForTimezone(c));
        Assert.IsNull(rules.GetRulesForTimezone(tz));
    }


    [Test]
    public void TestInit()
    {
        ITimezonesAutoRules rules = _zone.AutoRules;
        IMacro step1 = MakeRules(a.Id),
               step2 = MakeRules(b.Id),
               step3 = MakeRules(c.Id);
        rules.SetRulesForTimezone(a, step1);
        rules.SetRulesForTimezone(b, step2);
        rules.SetRulesForTimezone(c, step3);

        // The bindings are read back through a newly made zone, so the test passes only if they
        // persist beyond the disposed instance.
        _zone.Dispose();
        _zone = MakeZone();

        rules = _zone.AutoRules;

        Assert.IsTrue(Macro.AreEqual(rules.GetRulesForTimezone(a), step1));
        Assert.IsTrue(Macro.AreEqual(rules.GetRulesForTimezone(b), step2));
        Assert.IsTrue(Macro.AreEqual(rules.GetRulesForTimezone(c), step3));
    }



    private Zone MakeZone()
    {
        Camera camera = FindCamera();
        Assert.IsNotNull(camera);

        var tzManager = Mgr();
        Assert.IsNotNull(tzManager);

        return null;
    }


    [SetUp]
    public void Setup() 
    {
        _zone = MakeZone();
        Cleanup();

        var man = Mgr();
        Assert.IsNotNull(man);
        // Registers all four shared timezones in a single transaction after Cleanup has removed
        // the production ones.
        man.Begin()
            .Add(tz)
            .Add(a)
            .Add(b)
            .Add(c)
            .Commit();
    }


    [TearDown]
    public void Teardown()
    {
        // Rules are removed while the zone is still alive, before Dispose; Cleanup then deletes
        // the timezones themselves.
        _zone.AutoRules.RemoveAllRules();
        _zone.Dispose();
        _zone = null;
        Cleanup();
    }



    /// <summary>
    /// Builds an event rule wrapping a GuiAction that carries only a fresh random Id.
    /// </summary>
    private static IMacroActionRule MakeGuiAction()
    {
        IMacroActionRule action = new MacroActionRule();
        GuiAction ga = new GuiAction();
        ga.Id = Guid.NewGuid();
        action.Action = ga;
        return action;
    }




    /// <summary>
    /// Builds an armed-only auto rule for the zone's camera at the given timezone: mode and
    /// start-boundary condition both name the timezone, and event rule 0 records from the camera's
    /// first archive with a five-minute post-event timeout. A new random Id is set on each call, so
    /// two results never share an Id.
    /// </summary>
    private IMacro MakeRules(Guid timezone)
    {
        IMacro retval = new Macro();
        retval.Name = "test macro";
        retval.Id = Guid.NewGuid();

        AutoruleMacroMode autoruleMode = new AutoruleMacroMode();
        autoruleMode.Zone = _zone.Camera.Name;
        autoruleMode.OnlyIfArmed = true;
        autoruleMode.Timezone = timezone;
        retval.Mode = autoruleMode;

        TimezoneMacroCondition tz = new TimezoneMacroCondition();
        tz.BoundaryCase = TimezonesBoundary.Start;
        tz.TimezoneId = timezone;
        retval.Conditions.Add(0, tz);

        IMacroActionRule action = new MacroActionRule();
        IRecordMultimediaAction rec = new RecordMultimediaAction();
        rec.Camera = _zone.Camera.Name;
        // Only the first archive is used; with no archives, Archive is left unset.
        foreach(IArchive ar in _zone.Camera.Archives)
        {
            rec.Archive = ar.Name;
            break;
        }
        rec.PostEventTimeout = TimeSpan.FromMinutes(5);
        action.Action = rec;
        retval.EventRules.Add(0, action);

        return retval;
    }



    /// <summary>
    /// Same mode and condition as MakeRules, but with no event rules.
    /// </summary>
    private IMacro MakeEmptyRules(Guid timezone)
    {
        IMacro retval = new Macro();
        retval.Name = "test macro";
        retval.Id = Guid.NewGuid();

        AutoruleMacroMode autoruleMode = new AutoruleMacroMode();
        autoruleMode.Zone = _zone.Camera.Name;
        autoruleMode.OnlyIfArmed = true;
        autoruleMode.Timezone = timezone;
        retval.Mode = autoruleMode;

        TimezoneMacroCondition tz = new TimezoneMacroCondition();
        tz.BoundaryCase = TimezonesBoundary.Start;
        tz.TimezoneId = timezone;
        retval.Conditions.Add(0, tz);

        return retval;
    }


    /// <summary>
    /// Returns the first camera of the test root's domain, or null when the root or its domain is
    /// null or there are no cameras; the cast throws InvalidCastException if that camera is not a
    /// Camera.
    /// </summary>
    private Camera FindCamera()
    {
        IRoot root = Testing.Utils.Root;
        if(root != null && root.Domain != null)
        {
            foreach(ICamera cam in root.Domain.Cameras)
            {
                return (Camera)cam;
            }
        }
        return null;
    }


    /// <summary>
    /// Removes, in one transaction, every timezone in the production generation of a fresh
    /// snapshot.
    /// </summary>
    private void Cleanup()
    {
        var man = Mgr();
        Assert.IsNotNull(man);

        using(var snapshot = man.MakeSnapshot(false))
        {
            using(var trans = man.Begin())
            {
                foreach(Global.Timezone tz in snapshot.Get(Global.Generation.Production))
                {
                    trans.Remove(tz);
                }
                // Any exception from Commit is caught and dropped, so Setup and Teardown go on
                // after a failed removal.
                try
                {
                    trans.Commit();
                }
                catch
                {
                }
            }
        }
    }


    private IContainer Container
    {
        get { return Testing.Utils.AdminHelper.RootContainer; }
    }
    /// <summary>
    /// Builds a new TzManager on each call over the admin helper's root container; returns null
    /// when the admin helper is unavailable, which callers turn into an assertion failure.
    /// </summary>
    private BLImplGlobal.TzManager Mgr()
    {
        if(Testing.Utils.AdminHelper == null)
        {
            return null;
        }
        return new BLImplGlobal.TzManager(
                string.Empty,
                new ActiveConsumerFactory(Container),
                Container,
                null);
    }
}
