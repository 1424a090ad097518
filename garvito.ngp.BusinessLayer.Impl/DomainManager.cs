/*
 * Holds at most one Domain for the system and shares it until the sponsor host's domain changes or
 * the manager is disposed. The Domain is either fetched from the host agent on the first GetDomain
 * or created by Proclaim. Both creation paths check and set the field under one lock, so a
 * proclaim and a fetch never both create a Domain. When the sponsor host's domain changes, the
 * cached Domain is disposed and the next GetDomain fetches a fresh one.
 */
using System;
using System.Threading;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.BusinessLayer;
using omg.org.CORBA;
using garvito.ru.InfraServer;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Занимается приобретением Domain, управляет провозглашением домена, отслеживает его переход при изменении хост-спонсора.
    /// </summary>
    internal class DomainManager : IDisposable
    {
        private object _lockThis = new object();
        private Domain _domain;
        private bool _disposed;
        private Root _root;
        private ConfiguratorInterface.IAdminClientHelper _adminHelper;
        /// <summary>
        /// All calls to the host agent go through this wrapper, each with an error delegate for
        /// failures.
        /// </summary>
        private Robust<HostAgent> _hostAgent;

        /// <summary>
        /// Конструктор
        /// </summary>
        public DomainManager(Root root, ConfiguratorInterface.IAdminClientHelper adminHelper, Robust<HostAgent> hostAgent)
        {
            _root = root;
            _adminHelper = adminHelper;
            _hostAgent = hostAgent;
            omg.org.CORBA.TypeCode hostStatus = OrbServices.GetSingleton().create_tc_for_type(typeof(HostStatus));
            _root.OnSponsorHostDomainChanged += new SponsorHostDomainChangedDelegate(onSponsorHostDomainChanged);
        }

        /// <summary>
        /// Уничтожаем домен если он стал недоступен.
        /// </summary>
        /// <param name="node"></param>
        private void onSponsorHostDomainChanged(string node)
        {
            // The node argument is not used; any change drops the domain.
            destroyDomain();
        }

        /// <summary>
        /// Получить текущий домен.
        /// </summary>
        private garvito.ru.InfraServer.Domain acquireDomain()
        {
            garvito.ru.InfraServer.Domain result = null;

            // Инфраструктурное исключение возможно только в случае
            // неработоспособности ПО на стороне хост-спонсора
            _hostAgent.ExecuteMethod(delegate(HostAgent hostAgent)
            {
                // A null result means the agent has no domain; GetDomain then returns null and
                // tries again on its next call.
                result = hostAgent.GetDomain();
            }
                , delegate(Exception e)
                {
                    Log.Error(e, "Can't acquireDomain");
                    // Failures are logged and rethrown as InvalidSponsorHostException, so
                    // GetDomain throws rather than returning null in that case.
                    throw new InvalidSponsorHostException("Can't get domain.", e);
                });

            return result;
        }

        /// <summary>
        /// Получить текущий Domain или вернуть null если его невозможно получить.
        /// </summary>
        public Domain GetDomain()
        {
            lock (_lockThis)
            {
                if (_domain == null)
                {
                    garvito.ru.InfraServer.Domain domain = acquireDomain();
                    if (domain != null)
                    {
                        // The fetched domain is wrapped together with acquireDomain, the same
                        // method used to obtain it here.
                        _domain = new Domain(_adminHelper, new Robust<garvito.ru.InfraServer.Domain>(acquireDomain, domain), _root);
                    }
                }

                return _domain;
            }
        }

        private void waitWhileDomainIsReady(garvito.ru.InfraServer.Domain newDomain)
        {
            //waiting for at least 1 host - assuming other hosts are willing to proclaim soon
            int count = 10;
            // Up to 10 checks, 3 seconds apart, about 30 seconds in total, before
            // ApplicationException is thrown; a single reported host is enough to continue.
            for (int i = 0; i < count; i++)
            {
                HostStatus[] hs = newDomain.EnumerateHostStatuses(true, true);
                if (hs.Length != 0)
                {
                    return;
                }
                Log.Info("Waiting new domain to proclaim. Attemt #{0}", i);
                Thread.Sleep(TimeSpan.FromSeconds(3));
            }
            Log.Error("Proclaimed domain is not returning hosts for too long!");
            throw new ApplicationException("New domain startup timeout!");
        }

        /// <summary>
        /// Провозгласить домен для всей системы, если он ещё не получен.
        /// </summary>
        /// <param name="newId">Идентификатор нового домена.</param>
        /// <returns>Провозглашённый домен или null, если домен уже получен или не был создан.</returns>
        public Domain Proclaim(string newId)
        {
            lock (_lockThis)
            {
                // Null here means a domain already exists; callers read it through GetDomain.
                if (_domain != null)
                {
                    return null;
                }

                garvito.ru.InfraServer.Domain domain = null;

                // Инфраструктурное исключение возможно только в случае
                // неработоспособности ПО на стороне хост-спонсора
                _hostAgent.ExecuteMethod(delegate(HostAgent hostAgent)
                {
                    domain = hostAgent.Proclaim(newId);
                    if (domain == null)
                    {
                        // A null from the agent leaves _domain null, so the method returns null.
                        return;
                    }

                    // This wait runs while the lock is held, so GetDomain and other Proclaim calls
                    // block for up to about 30 seconds.
                    waitWhileDomainIsReady(domain);

                    _domain = new Domain(_adminHelper, new Robust<garvito.ru.InfraServer.Domain>(acquireDomain, domain), _root);
                }
                    , delegate(Exception e)
                    {
                        throw new InvalidSponsorHostException("Can't proclaim domain.", e);
                    });

                return _domain;
            }
        }

        /// <summary>
        /// Метод освобождающий все занятые ресурсы клиентом.
        /// </summary>
        public void Dispose()
        {
            // Calls after the first do nothing.
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            _root.OnSponsorHostDomainChanged -= new SponsorHostDomainChangedDelegate(onSponsorHostDomainChanged);
            // Loose resources.
            destroyDomain();

        }

        private void destroyDomain()
        {
            lock (_lockThis)
            {
                if (_domain != null)
                {
                    _domain.Dispose();
                    _domain = null;
                }
            }
        }
    }
}
