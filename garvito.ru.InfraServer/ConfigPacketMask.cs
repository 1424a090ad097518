namespace garvito.ru.InfraServer
{
    // The parts of a configuration packet (SConfigPacket.Mask bits), as the admin client (025)
    // names them: the masks it sends are 1 main, 2 meta, 4 offers, 8 meta offers (15 all).
    public enum SConfigPart
    {
        Main = 1,
        Meta = 2,
        Offers = 4,
        MetaOffers = 8
    }

    public enum EConfigPacketMask
    {
        CPM_MAIN = 1,
        CPM_META = 2,
        CPM_OFFERS = 4
    }

    // The same bits as 044's ArchiveImpl names them.
    public enum PacketMaskFlag
    {
        Main = 1,
        Meta = 2,
        Offers = 4
    }

    // The same bits as 044 SecurityInfoProvider names them (the security manager's config and meta).
    public enum RequiredFields
    {
        Config = 1,
        MetaConfig = 2
    }
}

namespace garvito.ru.InfraServer._New
{
    // The same bits as 044's archive names them where it reads local change sets.
    public enum ConfigurationItems
    {
        Main = 1,
        Meta = 2,
        Offers = 4,
        MetaOffers = 8
    }
}
