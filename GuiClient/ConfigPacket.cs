/*
 * Builds blank SConfigPacket values in which every string is empty, every collection is a
 * zero-length array rather than null, the mask is 0 and the version is empty. Callers fill in only
 * the fields they need; DeleteObject, for example, sets the name, mask and version.
 */
using System;
using omg.org.CosNaming;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using garvito.ngp.Common;
using SLicensedFeature = garvito.ru.InfraServer._New.SLicensedFeature;

namespace GuiClient
{
    public class ConfigPacket
    {
        public static SConfigPacket Empty()
        {
            return new SConfigPacket
                       {
                           Main = EmptyMain(),
                           Mask = 0,
                           Meta = EmptyMeta(),
                           Offers = new SOffer[0],
                           MetaOffers= new SOffer[0],
                           Version = new SPacketVersion(string.Empty)
                       };
        }

        /// <summary>
        /// Startup type is set to local and log inheritance to 0. The template info is built from
        /// empty assigned and applied parts, so no nested field is left null.
        /// </summary>
        private static SMetaConfig EmptyMeta()
        {
            SMetaConfig result =  new SMetaConfig();
            result.Dependencies = new NameComponent[0][];
            result.FriendlyName.LongForm = string.Empty;
            result.FriendlyName.ShortForm = string.Empty;
            result.LauncherId = string.Empty;
            result.LogInheritance = 0;
            result.LogStreams = new SLogStream[0];
            result.StartupType = EStartupType.StLocal;
            result.LicensedFeatures = new SLicensedFeature[0];
            result.AccessControlList = new SPermission[0];
            result.GroupMembershipList = new string[0];
            result.Template = new STemplateInfo(
                new STemplateAssignedInfo(new string[0], string.Empty),
                new STemplateAppliedInfo(new SVersionedTemplate[0], string.Empty));
            return result;
        }

        private static SMainConfig EmptyMain()
        {
            return new SMainConfig(string.Empty, string.Empty, new byte[0]);
        }
    }
}
