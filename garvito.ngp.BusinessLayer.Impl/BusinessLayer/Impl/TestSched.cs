/*
 * An NUnit fixture that adds a timezone of 2-second zones every 5 seconds and, on the first
 * camera's zone, a macro keyed to that timezone, then checks the timezone boundary events that
 * arrive on an event channel. Setup opens one consumer for the whole fixture. The test attaches
 * its handler only for the length of the wait. Teardown disposes the consumer before its factory.
 */
using System;
using System.IO;
using System.Threading;
using System.Runtime.Serialization.Formatters.Binary;
using NUnit.Framework;

using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using garvito.ru.NVRBL;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using Zone = garvito.ngp.BusinessLayer.Impl.Zone;
using garvito.ngp.BusinessLayer.Global;
using garvito.ngp.BusinessLayer.Impl.Global;
using garvito.ngp.Common;
using CommonNotification;
using GuiClient;
using Drarerex.Localization.Utility;


namespace BusinessLayer.Impl
{
	[TestFixture]
	public class TestSched
	{
		ActiveConsumer _consumer;
		ActiveConsumerFactory _consumerFactory;

		[Test]
		public void Complicated()
		{
			TzManager mgr = TestUtils.Mgr();
			if (mgr == null)
				return;
			
			TestUtils.Cleanup();

			Start noStart = new Start(null, null, null, null, null, null, 0x00, null); // всегда
			TimeSpan zoneLength = TimeSpan.FromSeconds(2);
			// Zones are 2 seconds long and start every 5 seconds, which the handler checks against
			// below.
			TimeSpan zonePeriod = TimeSpan.FromSeconds(5);
			var tz = new TimezoneBasic(noStart, zoneLength, zonePeriod);

			mgr.Begin().Add(tz).Commit();

			Camera cam = FindCamera();
			Assert.IsNotNull(cam);
			Zone zone = (Zone)cam.Zone;
			
			zone.AutoRules.RemoveAllRules();

			int MAX_EVENTS = 10;
			int eventsReceived = 0;
			AutoResetEvent ev = new AutoResetEvent(false);
			
			Exception failure = null;
			ReceiveDelegate consumer = (sender, events) =>
			{
				try
				{
				foreach (var e in events)
				{
					var body = e.Body;
					// Only timezone events are counted and checked; other event bodies are
					// skipped.
					if (body is TimezonesEvent tzEvent)
					{
						// After MAX_EVENTS have been checked, the next timezone event releases the
						// wait, and return leaves the whole handler, skipping the rest of the
						// batch.
						if (eventsReceived >= MAX_EVENTS)
						{
							ev.Set();
							return;
						}
						
						Assert.AreEqual(new Guid(tzEvent.Zone.value), tz.Id);
						
						var timestamp = Utils.ParsePosixTime(tzEvent.Timestamp.value);
						// A start at :10 gives 10 % 5 = 0. An end at :12 gives zoneStart 12 - 2 =
						// 10, which also passes. An end at :01 gives -1, which Max clamps to 0.
						if (tzEvent.Boundary == TimezonesBoundary.ZONE_START)
							Assert.AreEqual(timestamp.Second % zonePeriod.Seconds, 0);
						else
						{
							int zoneStart = Math.Max(0, timestamp.Second - zoneLength.Seconds);
							Assert.AreEqual(zoneStart % zonePeriod.Seconds, 0);
						}
						
						var generatedAt = Utils.ParsePosixTime(tzEvent.GeneratedAt.value);
						Assert.IsTrue(generatedAt >= timestamp);
						
						Console.WriteLine("timestamp = {0}; gen = {1}; bound = {2}", timestamp, generatedAt, tzEvent.Boundary);
						
						eventsReceived++;
					}
				}
				}
				catch (Exception ex)
				{
					// A failed assertion is stored and the wait released, so the test thread
					// reports it through Assert.Fail.
					failure = ex;
					ev.Set();
				}
			};
			
			// The handler is attached before the rules are set, so events from the first
			// boundaries are not missed.
			_consumer.Receive += consumer;

			IMacro macro = MakeRules(cam, tz);
			zone.AutoRules.SetRulesForTimezone(tz, macro);
			// Reading the rules back confirms the zone stored the macro as given.
			Assert.IsTrue(Macro.AreEqual(zone.AutoRules.GetRulesForTimezone(tz), macro));

			ev.WaitOne();

			_consumer.Receive -= consumer;
			
			if (failure != null)
				Assert.Fail(failure.ToString());
			Assert.AreEqual(eventsReceived, MAX_EVENTS);
		}

		/// <summary>
		/// Returns the first camera of the domain, or null when there is no root, no domain or no
		/// camera.
		/// </summary>
		Camera FindCamera()
		{
			IRoot root = Testing.Utils.Root;
			if (root == null)
				return null;
			if (root.Domain == null)
				return null;
			foreach (ICamera cam in root.Domain.Cameras)
			{
				return (Camera)cam;
			}
			return null;
		}

		IMacro MakeRules(ICamera cam, Timezone tz)
		{
			IMacro macro = new Macro();
			macro.Name = "test macro";
			macro.Id = Guid.NewGuid();

			AutoruleMacroMode modeParams = new AutoruleMacroMode();
			modeParams.Zone = cam.Name;
			modeParams.OnlyIfArmed = true;
			modeParams.Timezone = tz.Id;
			macro.Mode = modeParams;

			TimezoneMacroCondition condition = new TimezoneMacroCondition();
			condition.BoundaryCase = TimezonesBoundary.ZONE_START;
			condition.TimezoneId = tz.Id;
			macro.Conditions.Add(0, condition);

			IMacroActionRule actionRule = new MacroActionRule();
			garvito.ngp.BusinessLayer.RuleAction.IRecordMultimediaAction recMultimediaAct = new RecordMultimediaAction();
			recMultimediaAct.Camera = cam.Name;
			// Only the first archive is used. With no archives, Archive is never set.
			foreach (var archive in cam.Archives)
			{
				recMultimediaAct.Archive = archive.Name;
				break;
			}
			recMultimediaAct.PostEventTimeout = TimeSpan.FromMinutes(5);
			actionRule.Action = recMultimediaAct;

			macro.EventRules.Add(0, actionRule);

			return macro;
		}

		[TestFixtureSetUp]
		public void Setup()
		{
			if (Testing.Utils.RootContainer == null)
				return;
            // With no root container the consumer stays null, which Teardown allows for.
            _consumerFactory = new ActiveConsumerFactory(Testing.Utils.RootContainer);
            _consumer = _consumerFactory.Create();
            _consumer.Run("EventChannel.1/EventSupplier");
		}

		[TestFixtureTearDown]
		public void Teardown()
		{
            if (_consumer != null)
            {
                _consumer.Dispose();
                // The consumer is disposed before the factory that created it.
                _consumerFactory.Dispose();
            }
		}
	}	
}
