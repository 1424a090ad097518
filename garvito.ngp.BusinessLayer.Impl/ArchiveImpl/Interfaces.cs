/*
 * Declares the internal archive contracts: binding channels and bindings that write themselves
 * into storage configuration and return SOffer sequences, a factory that builds a binding from an
 * offer type and an offer, a data source that resolves storage sources for a media source, and the
 * archive itself, which raises binding updates and lists attached and offline-analytics channels.
 * SaveTo and SaveChannel both take a list of proxy ServiceOffer entries next to the configuration
 * they write.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

using omg.org.CosTrading;
using Drarerex.Execution;
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ngp.BusinessLayer.Archive;
using Drarerex.BaseTypes;
using garvito.ru.MMSS;
using garvito.ru.InfraServer._New;
using MMSTORAGE_CONFIGURATOR;
using garvito.ru.InfraServer;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings;
using ConfiguratorInterface;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{   
    internal interface IArchiveBindingChannel : IDisposable
    {
        event EventHandler<StateChangeEventArgs> StateChanged;

        string ArchiveName { get; }

        string OriginAccessPoint { get; }

        string ChannelAccessPoint { get; }

        string StorageAccessPoint { get; }

        string MimeType { get; }

        IState StateProvider { get; }

        void Update();

        /// <summary>
        /// Writes the channel into the given context settings using the recording parameters passed
        /// in: auto-connect flag, framerate cap, key-frames-only flag, buffering time and depth.
        /// </summary>
        IEnumerable<garvito.ru.InfraServer._New.SOffer> SaveChannel(MMSTORAGE_CONFIGURATOR.ContextSettings context, bool isAutoConnect, float maxFramerate, bool useKeyFramesOnly, uint bufferingTime, ulong depth, List<ServiceOffer> proxyOffers);
    }

    internal interface IArchiveBindingFactoryImpl : IArchiveBindingFactory
    {
        IArchiveBindingImpl CreateBindingImpl(ThOfferType offerType, Offer bindingName);
    }

    internal interface IArchiveBindingImpl : IArchiveBinding, IDisposable
    {
        IEnumerable<garvito.ru.InfraServer._New.SOffer> SaveTo(MMSTORAGE_CONFIGURATOR.Configuration configuration, RelativeNamesConverter nameConverter, List<ServiceOffer> proxyOffers);

        void Load();

        void RemoveAction();

        void AddAction();

        void CallBindingUpdated();
    }

    internal interface IArchiveDataSourceImpl : IArchiveDataSource, IFriendlyNamedComponent, INamedComponent, IComponent
    {
        /// <summary>
        /// The two overloads differ only in the out type, a Robust wrapper around the storage
        /// source or a string. Both report success through the returned bool.
        /// </summary>
        bool TryGetStorageSource(string mediaSource, out Robust<garvito.ru.MMSS.StorageSource> storageSource);

        bool TryGetStorageSource(string mediaSource, out string storageSource);
    }

    internal interface IArchiveImpl : IArchive, garvito.ngp.BusinessLayer.IFriendlyNamedComponentSetter, IFriendlyNamedComponent, INamedComponent, IComponent, IReplicationSource, IActivatedComponent, IDisposable, IPermissionsHolder
    {
        event EventHandler<ArchiveBindingEventArgs> BindingUpdated;

        List<string> GetOfflineAnalyticsChannels(List<string> backupChannels);

        void Update();

        IEnumerable<string> GetAttachedChannels();

        MMSTORAGE_CONFIGURATOR.ContextSettings GetContextSettings(string name);
    }

    public interface IArchiveRemovedNotifier
    {
        event EventHandler<ArchiveRemovedEventArgs> ArchiveRemoved;
    }
}
