/*
 * Declares the discovery error codes and a base discovery contract keyed by offer type. It covers
 * starting a search, autodetecting offers from connection info and brand, reading results, and
 * subscribing to search progress.
 */
using System;
using System.Collections.Generic;
using garvito.ngp.Common;
using garvito.ngp.BusinessLayer;
using Drarerex.BaseTypes;
using omg.org.CosTrading;
using Drarerex.Localization;

namespace garvito.ngp.BusinessLayer.Impl
{
    public enum DiscoveryErrorCode
    {
        EAuthorizationFailed,
        EConnectionError,
        EGeneralError,
    }

    public interface IDiscoveryBase
    {
        void Search(string offerType);

        IEnumerable<Offer> Autodetect(string offerType, string connectInfo, string brand);

        IEnumerable<Offer> Results(string offerType);

        void Subscribe(string offerTypeName, EventHandler<SearchProgressChangedEventArgs> handler);

        void Unsubscribe(EventHandler<SearchProgressChangedEventArgs> handler);
    }
}
