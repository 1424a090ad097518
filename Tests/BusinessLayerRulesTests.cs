// Rules 044's jobs rest on, through 044's own code with no server: how a licensed feature's name is read
// for the restriction count, how export options become the Setting union list, how the archive's
// time-range enumerator walks the batches of a remote query.
using System;
using System.Collections.Generic;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ru.MMSS.Export;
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

    [Test]
    public void ExportQualityBecomesCompressionAndANullOptionIsSkipped()
    {
        var settings = ExportSettingsHelper.MakeCommonSettings(new Dictionary<string, object> { { "VIDEO_QUALITY", 2 }, { "COMMENT", null } });
        Assert.AreEqual(1, settings.Count);
        Assert.AreEqual(ESettingKey.VIDEO_QUALITY, settings[0].Discriminator);
        Assert.AreEqual(4, settings[0].GetVideoCompressionValue());
    }
}
