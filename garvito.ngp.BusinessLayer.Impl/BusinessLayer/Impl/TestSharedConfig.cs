/*
 * Runs an NUnit test of SharedConfigHelper against the shared test repository. It first deletes
 * the stored shared configuration, then checks that reads return defaults, that SetConfig stores
 * changes, and that writing defaults through a second helper resets the store. It then builds a
 * helper over a ConsumerTester, feeds that tester status events, and waits on a monitor until the
 * ConfigEvent handler OnChanged records the reported config and signals. The fields _lockThis,
 * _signaled and _changedSharedConfig are shared between the test method and that handler.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Drarerex.Localization.Utility;
using Drarerex.Localization;
using NUnit.Framework;

using GuiClient;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using garvito.ru.Notification;

using garvito.ngp.Common;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;

using CommonNotification;
using DateTime = System.DateTime;
using TimeSpan = System.TimeSpan;

namespace BusinessLayer.Impl
{
	[TestFixture]
	public class TestSharedConfig
	{
		object _lockThis = new object();
		bool _signaled = false;
		SharedConfig _changedSharedConfig = null;

		[Test]
		public void TestCommonConfigHelper()
		{
			// Without a root or admin helper in the test environment, the test returns before any
			// assertion and so passes silently.
			if (Testing.Utils.Root == null)
				return; 
			if (Testing.Utils.AdminHelper == null)
				return;

			// удаляем общую настроку
			Testing.Utils.Repo.ExecuteMethod((repo) =>
				{
					SConfigPacket packet = GuiClient.ConfigPacket.Empty();
					packet.ServiceName = SharedConfigHelper.GetConfigName();
					// The empty packet named after the shared config goes in the change set's
					// third array, after two empty arrays, and the commit is labelled as removing
					// the common configuration.
					SChangeSet changeSet = new SChangeSet(new SConfigPacket[0], new SConfigPacket[0], new SConfigPacket[] {packet});
					repo.Commit(changeSet, "Common configuration removed");
				});

			ActiveConsumerFactory consumerFactory = new ActiveConsumerFactory(Testing.Utils.AdminHelper.RootContainer);
			SharedConfigHelper helper = new SharedConfigHelper(consumerFactory, Testing.Utils.AdminHelper);

			// закоммитили в пустую конфигу
			SharedConfig config;
			helper.GetConfig(out config);
			// With the stored config removed, the read must equal a freshly constructed default.
			Assert.IsTrue(config.Equals(new SharedConfig()));

			// фиксируем
			SharedConfig config1;
			config.NvrLogic.UnconditionalTTL += TimeSpan.FromSeconds(1);
			helper.GetConfig(out config1);
			// config was changed after it was read, so a fresh read still differs from it; this
			// shows reads return independent objects.
			Assert.IsFalse(config.Equals(config1));

			helper.SetConfig(config, false);
			SharedConfig config2;
			helper.GetConfig(out config2);
			Assert.IsTrue(config.Equals(config2));

			// восстанавливаем значение по умолчанию
			helper.SetConfig(new SharedConfig(), false);
			SharedConfig config3;
			helper.GetConfig(out config3);
			config3.NvrLogic.UserAlertTTL += TimeSpan.FromSeconds(1);
			helper.SetConfig(config3, false);

			config3.NvrLogic.UserAlertTTL += TimeSpan.FromSeconds(1);
			// Two writes, each adding one second to UserAlertTTL, leave default plus two seconds
			// stored, which configCompare rebuilds for the comparison.
			helper.SetConfig(config3, false);
			SharedConfig config4;
			helper.GetConfig(out config4);

			SharedConfig configCompare = new SharedConfig();
			configCompare.NvrLogic.UserAlertTTL += TimeSpan.FromSeconds(2);
			Assert.IsTrue(config4.Equals(configCompare));

			// Проверяем, к чему приводит неизмененный конфиг
			SharedConfigHelper nullHelper = new SharedConfigHelper(consumerFactory, Testing.Utils.AdminHelper);
			// A separate helper writes defaults, and the read goes through the first helper, so
			// the reset must reach the store itself.
			nullHelper.SetConfig(new SharedConfig(), false);
			SharedConfig config5;
			helper.GetConfig(out config5);
			Assert.IsTrue(config5.Equals(new SharedConfig()));

			// Проверяем нотификации
			SharedConfig changedConfig = new SharedConfig();
			ConsumerTester consumerTester = new ConsumerTester();
			SharedConfigHelper notificationTestHelper = new SharedConfigHelper(Testing.Utils.AdminHelper, consumerTester);
			notificationTestHelper.ConfigEvent += OnChanged;

            // тестовый сет
            notificationTestHelper.SetConfig(changedConfig, false);

			// 1. изменение минорного параметра
			lock (_lockThis)
			{
				List<_Event> _events = new List<_Event>();

				// LANRINIXIP/NvrLogic.0#
				SItemStatus status = new SItemStatus("LANRINIXIP/NvrLogic.0", EStatus.ok, Utils.ToPosixString(DateTime.Now), "");
				_events.Add(Utility.MakeEvent(String.Empty, String.Empty, status, EEventScope.Global));

				// The flag is reset before OnReceive and checked before waiting, so a signal
				// raised during OnReceive is not missed; Wait releases the lock so OnChanged can
				// take it and Pulse.
				_signaled = false;
				consumerTester.OnReceive(_events.ToArray());
				if (_signaled == false)
					Monitor.Wait(_lockThis);
			}
			// событие получено, но таймаут не изменился, общая настройка не изменилась
			Assert.IsTrue(_changedSharedConfig.Equals(new SharedConfig()));

			// 2. изменение простого параметра
			changedConfig.NvrLogic.ConditionalTTL += TimeSpan.FromSeconds(1);
			// ConditionalTTL plus one second is stored before the event, so the next notification
			// must carry exactly changedConfig.
			notificationTestHelper.SetConfig(changedConfig, false);
			
			lock (_lockThis)
			{
				List<_Event> _events = new List<_Event>();

				// LANRINIXIP/NvrLogic.0#
				SItemStatus status = new SItemStatus("LANRINIXIP/NvrLogic.0", EStatus.ok, Utils.ToPosixString(DateTime.Now), "");
				_events.Add(Utility.MakeEvent(String.Empty, String.Empty, status, EEventScope.Global));

				_signaled = false;
				consumerTester.OnReceive(_events.ToArray());
				if (_signaled == false)
					Monitor.Wait(_lockThis);
			}
			Assert.IsTrue(_changedSharedConfig.Equals(changedConfig));
		}

		void OnChanged(SharedConfig config)
		{
			// The config is stored before the flag is set and pulsed, so the test sees it once
			// Wait returns or _signaled is true.
			_changedSharedConfig = config;
			lock (_lockThis)
			{
				_signaled = true;
				Monitor.Pulse(_lockThis);
			}
		}
	}
}
