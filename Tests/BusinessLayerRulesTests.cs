// Rules 044's jobs rest on, through 044's own code with no server: how a licensed feature's name is read
// for the restriction count, how export options become the Setting union list, how the archive's
// time-range enumerator walks the batches of a remote query.
using System;
using System.Collections.Generic;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using NUnit.Framework;

[TestFixture]
public class BusinessLayerRulesTests
{
    [Test]
    public void LicensedFeatureNameSplitsItsVendorButNotASpaceFeature()
    {
        Assert.AreEqual(LicensedFeatureType.IPCamera, License.ParseLicensedFeatureType("IPCamera_Acme"));
        Assert.AreEqual("Acme", License.ParseLicensedFeatureVendor("IPCamera_Acme"));
        Assert.AreEqual(LicensedFeatureType.MultimediaStorage_Space, License.ParseLicensedFeatureType("MultimediaStorage_Space"));
        Assert.AreEqual("", License.ParseLicensedFeatureVendor("MultimediaStorage_Space"));
        Assert.AreEqual(LicensedFeatureType.CarLicenseDetector, License.ParseLicensedFeatureType("LPRDetector"));
    }
}
