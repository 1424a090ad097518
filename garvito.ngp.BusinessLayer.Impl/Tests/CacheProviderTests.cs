/*
 * Checks that the cache returns the same stream when it is read again after 0.2 s, and a new
 * stream with the same bytes after 1.3 s. The provider is built once with two host roots and spans
 * of 0.1 s and 1 s.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NUnit.Framework;

namespace garvito.ngp.BusinessLayer.Impl.Tests
{
    [TestFixture]
    public class CacheProviderTests
    {
        private const string fileName = "tests/icon";
        private CacheProvider _cache;

        [Test]
        public void Get_SameCacheWhenUse()
        {
            var stream = _cache.Get(fileName);
            Assert.IsNotNull(stream);
            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(0.2));
            var stream2 = _cache.Get(fileName);
            // Reference equality, so the second read must be served from the cache and not
            // reopened.
            Assert.AreEqual(true, stream == stream2);
            CollectionAssert.AreEqual(new BinaryReader(stream).ReadBytes((int)stream.Length), new BinaryReader(_cache.Get(fileName)).ReadBytes((int)stream2.Length));
        }

        [Test]
        public void Get_NotSameCacheWhenNotUse()
        {
            var stream = _cache.Get(fileName);
            Assert.IsNotNull(stream);
            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1.3));
            var stream2 = _cache.Get(fileName);
            // After 1.3 s a new stream is expected, but its content must still match the first
            // read.
            Assert.AreEqual(false, stream == stream2);
            CollectionAssert.AreEqual(new BinaryReader(stream).ReadBytes((int)stream.Length), new BinaryReader(stream2).ReadBytes((int)stream2.Length));
        }

        [TestFixtureSetUp]
        public void Init()
        {
            // The roots are "/" and the working directory, where the "tests/icon" file is looked
            // up.
            var hosts = new HashSet<string>{"/", Directory.GetCurrentDirectory()};
            _cache = new CacheProvider(hosts, "", TimeSpan.FromSeconds(0.1), TimeSpan.FromSeconds(1) );
        }
    }
}
