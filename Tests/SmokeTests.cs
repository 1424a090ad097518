using NUnit.Framework;

namespace Tests
{
    [TestFixture]
    public class SmokeTests
    {
        [Test]
        public void CoreLoads()
        {
            Assert.That(typeof(Ch.Elca.Iiop.Idl.IIdlEntity).Assembly.GetName().Name, Is.EqualTo("IIOPChannel"));
        }
    }
}
