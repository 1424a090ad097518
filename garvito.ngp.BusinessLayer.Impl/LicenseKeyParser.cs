/*
 * Builds LicenseKeyData from license XML text. parse loads the document, fills hosts, dates,
 * attributes, global restrictions and hardware weights, and then computes per-piece weights.
 * getRestrictions serves both the global list and each host's constraint list. It maps each
 * feature/count pair to a Restriction, then adds or rewrites database and recording restrictions
 * depending on the VMDA_DB marker and on the CoreStreams and InCoreStreams entries. Missing
 * required elements reach the caller as exceptions.
 */
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class LicenseKeyParser
    {
        public static LicenseKeyData Parse(string keyXml)
        {
            LicenseKeyData result = new LicenseKeyData();
            parse(ref result, keyXml);
            return result;
        }

        static private void parse(ref LicenseKeyData d, string keyXml)
        {
            XmlDocument doc = new XmlDocument();

            // The string is encoded to UTF-8 bytes and read back with a UTF-8 reader, so the
            // document is loaded from the text as given.
            using (MemoryStream xmlStream = new MemoryStream(Encoding.UTF8.GetBytes(keyXml)))
            {
                using (StreamReader xmlReader = new StreamReader(xmlStream, Encoding.UTF8))
                {
                    doc.Load(xmlReader);
                }
            }

            getNodes(ref d, doc.SelectNodes("descendant::Hosts/item"));
            // Times are POSIX timestamps; if any of these elements is absent, SelectSingleNode
            // returns null and reading InnerText throws, ending the parse.
            d.BeginsAt = Utils.ParsePosixTime(doc.SelectSingleNode("descendant::BeginsAt").InnerText);
            d.EndsAt = Utils.ParsePosixTime(doc.SelectSingleNode("descendant::EndsAt").InnerText);
            d.IssuedAt = Utils.ParsePosixTime(doc.SelectSingleNode("descendant::IssuedAt").InnerText);
            getAttributes(ref d, doc.SelectSingleNode("descendant::Attributes"));
            d.GlobalRestrictions = getRestrictions(doc.SelectNodes("descendant::GlobalConstraints/item")).ToList();
            getWeights(ref d, doc.SelectNodes("descendant::HardwareWeights/item"));
            // Must stay last, because it reads both the Nodes and the Weights set above.
            d.ComputeLocalWeights();
        }

        private static void getNodes(ref LicenseKeyData d, XmlNodeList nodes)
        {

            List<NodeData> nodesList = new List<NodeData>();
            foreach (XmlNode node in nodes)
            {
                // Each host item is a first/second pair: first is the node name, and second holds
                // its Constraints and Hardware; a host missing either child makes the parse throw.
                NodeData n = new NodeData(node.SelectSingleNode("descendant::first").InnerText);
                n.Restrictions = getRestrictions(node.SelectSingleNode("descendant::second/Constraints").SelectNodes("descendant::item"));
                getHardware(ref n, node.SelectSingleNode("descendant::second/Hardware"));
                nodesList.Add(n);
            }
            d.Nodes = nodesList;
        }

        private static void getWeights(ref LicenseKeyData d, XmlNodeList weights)
        {
            d.Weights = new Dictionary<string, double>();
            foreach (XmlNode weight in weights)
            {
                d.Weights.Add(weight.SelectSingleNode("descendant::first").InnerText,
                    Convert.ToDouble(weight.SelectSingleNode("descendant::second").InnerText));
            }

        }

        private static IEnumerable<IRestriction> getRestrictions(XmlNodeList restrictionsXml)
        {
            List<Restriction> restrictions = new List<Restriction>();
            bool isVmdaDb = false; //Призкаг того, что лицензия разрешает работу с БД
            bool isRemoteDb = false; //Признак того, что лицензия-клиент для БД не включила режим чтения-записи в локальную базу

            foreach (XmlNode node in restrictionsXml)
            {
                // A failure in one item, such as an unrecognised feature name or a non-integer
                // count, is logged and only that item is skipped.
                try
                {
                    string feature = node.SelectSingleNode("descendant::first").InnerText;
                    int count = Convert.ToInt32(node.SelectSingleNode("descendant::second").InnerText);


                    // VMDA_DB only sets the marker and never becomes a restriction itself, nor is
                    // it logged as a read feature.
                    if (feature == "VMDA_DB")
                    {
                        isVmdaDb = true;
                        continue;
                    }

                    if (feature == "EventDatabase")
                    {
                        //MMSS-3565
                        //Если в ключе есть признак работы с БД, то будет добавлена еще и фиктивная фича ReadWriteDatabase
                        //Поэтому нет смысла отдельно считать фичу EventDatabase, иначе мы получим два типа InCoreStreams
                        continue;
                    }

                    // Vendorable names join a feature and a device part around the splitter; the
                    // device part is kept on the Restriction, and items whose device part is
                    // DEVICE_IPINT_ANY are dropped.
                    if (License.IsVendorableFeature(feature))
                    {
                        var vfeature = feature.Split(License.VENDORABLE_RESTRICTION_SPLITTER);
                        if (vfeature[1] == License.DEVICE_IPINT_ANY) continue;
                        restrictions.Add(new Restriction(License.ParseLicensedFeatureType(vfeature[0]), count, vfeature[1]));
                    }
                    else
                    {
                        restrictions.Add(new Restriction(License.ParseLicensedFeatureType(feature), count));
                    }

                    Log.Debug("Read key feature: {0} - {1}", feature, count);
                }
                catch (Exception e)
                {
                    Log.Error(e, "Unknown feature in the key: {0}", node.SelectSingleNode("descendant::first").InnerText);
                }
            }

            //MMSS-3565
            //Если в лицензии нет признака работы с БД, то при наличии CoreStreams без InCoreStreams лицензия считается клиентом для БД
            if (!isVmdaDb)
            {
                // Without VMDA_DB, a list that has CoreStreams but no InCoreStreams is treated as
                // a database client.
                if (restrictions.Exists(r => r.Feature == LicensedFeatureType.CoreStreams))
                {
                    isRemoteDb = !restrictions.Exists(r => r.Feature == LicensedFeatureType.InCoreStreams);
                }
            }

            //MMSS-3565
            //Эта фича нужна для того, чтобы КЛ понимала, что запущен экземпляр КЛ над БД и занимала в БД контроль
            //Фича не говорит о том, что у лицензии есть возможность писать в локальную БД
            if (!restrictions.Exists(r => r.Feature == LicensedFeatureType.RemoteDatabase))
            {
                if (restrictions.Exists(r => r.Feature == LicensedFeatureType.CoreStreams)) //изначально мы ставили режим read-write для всех 
                {
                    // Added with count 0 only when CoreStreams is present and the key did not list
                    // RemoteDatabase itself.
                    restrictions.Add(new Restriction(LicensedFeatureType.RemoteDatabase, 0));
                }
            }

            //MMSS-3565
            //Восстанавлив# поведения до внесения в код поддержки режима работы клиента-Ядра с БД
            //Для обратной совместимости с ключами без "VMDA_DB" (PTZCameras в базу не пишут)
            if (isVmdaDb | isRemoteDb)
            {
                // Example: without VMDA_DB, with CoreStreams 8 and no InCoreStreams, isRemoteDb is
                // set, Archivators and VideoRecorders become 8 and InCoreStreams becomes 0; with
                // VMDA_DB, InCoreStreams would be 8 as well. Without a CoreStreams entry the count
                // used is 0.
                var coreStreams = restrictions.Find(r => r.Feature == LicensedFeatureType.CoreStreams);
                int coreStreamsCount = coreStreams == null ? 0 : coreStreams.Count;

                // Removing first leaves one entry per feature and replaces any counts the key gave
                // for these three.
                restrictions.RemoveAll(r => r.Feature == LicensedFeatureType.Archivators
                    || r.Feature == LicensedFeatureType.VideoRecorders
                    || r.Feature == LicensedFeatureType.InCoreStreams);

                restrictions.Add(new Restriction(LicensedFeatureType.Archivators, coreStreamsCount));
                restrictions.Add(new Restriction(LicensedFeatureType.VideoRecorders, coreStreamsCount));
                restrictions.Add(new Restriction(LicensedFeatureType.InCoreStreams, isVmdaDb ? coreStreamsCount : 0));

                // These database features are added with count 0 only when missing, so entries
                // read from the key keep their counts.
                if (!restrictions.Exists(r => r.Feature == LicensedFeatureType.ReadWriteDatabase))
                {
                    restrictions.Add(new Restriction(LicensedFeatureType.ReadWriteDatabase, 0));
                }

                if (!restrictions.Exists(r => r.Feature == LicensedFeatureType.ReadDatabase))
                {
                    restrictions.Add(new Restriction(LicensedFeatureType.ReadDatabase, 0));
                }

                // RemoteDatabase can still be missing here when VMDA_DB is set and there is no
                // CoreStreams entry.
                if (!restrictions.Exists(r => r.Feature == LicensedFeatureType.RemoteDatabase))
                {
                    restrictions.Add(new Restriction(LicensedFeatureType.RemoteDatabase, 0));
                }
            }


            return restrictions;
        }

        private static void getHardware(ref NodeData h, XmlNode hardware)
        {

            foreach (XmlNode piece in hardware.SelectNodes("descendant::item"))
            {
                HardwarePiece hw = new HardwarePiece(piece.SelectSingleNode("descendant::first").InnerText, piece.SelectSingleNode("descendant::second").InnerText);
                // Duplicates are judged by the Type and Info pair, so pieces of the same type with
                // different info are all kept.
                if (!h.Hardware.Exists(i => i.Type == hw.Type && i.Info == hw.Info))
                {   // We don't need to add existing hardware
                    h.Hardware.Add(hw);
                }
            }
        }

        private static void getAttributes(ref LicenseKeyData d, XmlNode attributes)
        {
            d.Attributes = new Dictionary<string, string>();
            // Keys come from each item's first element; a repeated key makes Add throw, which
            // aborts the parse.
            foreach (XmlNode attr in attributes.SelectNodes("descendant::item"))
            {
                d.Attributes.Add(attr.SelectSingleNode("descendant::first").InnerText,
                    attr.SelectSingleNode("descendant::second").InnerText);
            }
        }
    }
}
