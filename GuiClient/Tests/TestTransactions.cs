/*
 * NUnit tests that pin down how ExecMgrOperationQuene collects operations for each service.
 * AddOperation queues by service name, and TryGetServiceStatus reports a status only for names
 * with queued operations. The static Consolidate reduces an operation list, GetOperations splits
 * queued services into start, stop and restart lists, and Clear empties the queue.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using garvito.ru.InfraServer;

namespace GuiClient.Tests
{
    [TestFixture]
    public class TestTransactions
    {
        [Test]
        public void TestTryGetSuccsess()
        {
            // Each test builds its own queue, so no state is shared between tests.
            ExecMgrOperationQuene quene = new ExecMgrOperationQuene();

            quene.AddOperation("TestService", ExecManagerOperation.Stop);
            quene.AddOperation("TestService", ExecManagerOperation.Restart);
            quene.AddOperation("TestService", ExecManagerOperation.Start);

            garvito.ru.InfraServer.ServiceStatus serviceStatus;

            // The sequence Stop, Restart, Start on one service is expected to report success with
            // status active.
            Assert.IsTrue(quene.TryGetServiceStatus("TestService", out serviceStatus));

            Assert.AreEqual(serviceStatus, garvito.ru.InfraServer.ServiceStatus.active);
        }

        [Test]
        public void TestTryGetFail()
        {
            ExecMgrOperationQuene quene = new ExecMgrOperationQuene();

            quene.AddOperation("TestService", ExecManagerOperation.Stop);
            quene.AddOperation("TestService", ExecManagerOperation.Restart);
            quene.AddOperation("TestService", ExecManagerOperation.Start);

            garvito.ru.InfraServer.ServiceStatus serviceStatus;
            // Names must match exactly: "Test" has nothing queued even though "TestService" does,
            // so the lookup fails.
            Assert.IsFalse(quene.TryGetServiceStatus("Test", out serviceStatus));
        }

        [Test]
        public void TestConsolidateEmpty()
        {
            List<ExecManagerOperation> operations = new List<ExecManagerOperation>();

            List<ExecManagerOperation> res = ExecMgrOperationQuene.Consolidate(operations);

            // An empty list consolidates to an equal, empty list, and NUnit compares the lists
            // element by element.
            Assert.AreEqual(operations, res);
        }

        [Test]
        public void TestConsolidateDoesNotContainStop()
        {
            // Without Stop, repeated operations collapse in order, so Start, Start, Restart
            // becomes Start, Restart.
            Assert.AreEqual(
                ExecMgrOperationQuene.Consolidate(new List<ExecManagerOperation>()
            {
                ExecManagerOperation.Start,
                ExecManagerOperation.Start,
                ExecManagerOperation.Restart,
            }).ToArray(),
                new ExecManagerOperation[] {
                ExecManagerOperation.Start,
                ExecManagerOperation.Restart
            });
        }

        [Test]
        public void TestConsolidateContainsStop()
        {
            // With Stop present, Stop comes first and repeated operations collapse to one each, so
            // Start, Stop, Start, Restart, Restart becomes Stop, Start, Restart.
            Assert.AreEqual(
                ExecMgrOperationQuene.Consolidate(new List<ExecManagerOperation>()
            {
                ExecManagerOperation.Start,
                ExecManagerOperation.Stop,
                ExecManagerOperation.Start,
                ExecManagerOperation.Restart,
                ExecManagerOperation.Restart,
            }).ToArray(),
                new ExecManagerOperation[] {
                ExecManagerOperation.Stop,
                ExecManagerOperation.Start,
                ExecManagerOperation.Restart
            });
        }

        [Test]
        public void TestConsolidateContainsOnlyStop()
        {
            // A lone Stop is kept unchanged.
            Assert.AreEqual(
                ExecMgrOperationQuene.Consolidate(new List<ExecManagerOperation>()
            {
                ExecManagerOperation.Stop,
            }).ToArray(),
                new ExecManagerOperation[] {
                ExecManagerOperation.Stop,
            });
        }

        [Test]
        public void TestConsolidateContainsLastStop()
        {
            // A Stop at the end discards what came before it, so Restart, Stop becomes just Stop.
            Assert.AreEqual(
                ExecMgrOperationQuene.Consolidate(new List<ExecManagerOperation>()
            {
                ExecManagerOperation.Restart,
                ExecManagerOperation.Stop,
             }).ToArray(),
                new ExecManagerOperation[] {
                ExecManagerOperation.Stop,
            });
        }

        [Test]
        public void TestTryGetOperations()
        {
            ExecMgrOperationQuene quene = new ExecMgrOperationQuene();

            quene.AddOperation("TestService", ExecManagerOperation.Stop);
            quene.AddOperation("TestService", ExecManagerOperation.Restart);
            quene.AddOperation("TestService", ExecManagerOperation.Start);

            quene.AddOperation("TestService2", ExecManagerOperation.Start);
            quene.AddOperation("TestService2", ExecManagerOperation.Stop);

            // TestService (Stop, Restart, Start) appears in all three lists. TestService2 (Start
            // then Stop) consolidates to Stop and appears only in the stop list, listed after
            // TestService.
            ExecMgrOperationQuene.Result result = quene.GetOperations();

            Assert.AreEqual(
                result.StartOperations.ToArray(),
                new string[] { "TestService" });

            Assert.AreEqual(
                result.StopOperations.ToArray(),
                new string[] { "TestService", "TestService2" });

            Assert.AreEqual(
                 result.RestartOperations.ToArray(),
                 new string[] { "TestService" });
        }

        [Test]
        public void TestTryGetOperationsEmpty()
        {
            ExecMgrOperationQuene quene = new ExecMgrOperationQuene();

            quene.AddOperation("TestService", ExecManagerOperation.Restart);

            // A lone Restart adds nothing to the start or stop lists, and the restart list is not
            // checked here.
            ExecMgrOperationQuene.Result result = quene.GetOperations();

            Assert.AreEqual(
                result.StartOperations.ToArray(),
                new string[] { });

            Assert.AreEqual(
                result.StopOperations.ToArray(),
                new string[] { });
        }

        [Test]
        public void TestTryGetOperationsClear()
        {
            ExecMgrOperationQuene quene = new ExecMgrOperationQuene();

            quene.AddOperation("TestService", ExecManagerOperation.Stop);
            quene.AddOperation("TestService", ExecManagerOperation.Restart);
            quene.AddOperation("TestService", ExecManagerOperation.Start);

            quene.AddOperation("TestService2", ExecManagerOperation.Start);
            quene.AddOperation("TestService2", ExecManagerOperation.Start);

            // Clear drops both services, so GetOperations afterwards returns empty start and stop
            // lists.
            quene.Clear();

            ExecMgrOperationQuene.Result result = quene.GetOperations();

            Assert.AreEqual(
                result.StartOperations.ToArray(),
                new string[] { });

            Assert.AreEqual(
                result.StopOperations.ToArray(),
                new string[] { });
        }
    }
}
