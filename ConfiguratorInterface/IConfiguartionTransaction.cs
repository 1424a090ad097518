/*
 * Collects configuration changes for services. These are local changesets per host, shared ones
 * per role, start, stop and restart operations, and configurator custom data, alongside reads of
 * stored changesets and service status. Begin, Commit and Rollback bracket a batch of such
 * operations. IsSingleCommitTransactionActivated and SingleTransactionCommited expose a separate
 * single-commit mode. The add and read methods report their outcome through a bool result.
 */
using System;
using System.Collections.Generic;
using omg.org.CosNaming;
using System.Xml.Serialization;
using omg.org.CosTrading;
using garvito.ru.InfraServer._New;
using garvito.ru.InfraServer;
using System.Security.Cryptography;
using garvito.ngp.Common;

namespace ConfiguratorInterface
{
    public interface IConfiguartionTransaction
    {
        bool IsSingleCommitTransactionActivated { get; }
        event EventHandler SingleTransactionCommited;

        #region complex transaction routines

        // Пакетный режим изменения конфигурации:
        void Begin();
        /// <summary>
        /// Commit and Rollback close the batch opened by Begin.
        /// </summary>
        void Commit();
        void Rollback();

        #endregion

        // 1. Применение конфигурации:
        bool TryAddLocalChangeSet(string hostName, SChangeSet changeset);
        /// <summary>
        /// Shared changesets are keyed by role name, while local ones are keyed by host name.
        /// </summary>
        bool TryAddSharedChangeSet(string roleName, SChangeSet changeset);

        // Запуск/остановка сервиса:
        bool TryAddStopOperation(NameComponent[] theName, bool withDependencies);
        /// <summary>
        /// withDependencies extends the start or stop to the services the named one depends on;
        /// restart takes no such flag.
        /// </summary>
        bool TryAddStartOperation(NameComponent[] theName, bool withDependencies);
        bool TryAddRestartOperation(NameComponent[] theName);

        // Основная обертка для сериализации кастомных данных конфигуратора.

        // Важно: параметр uniqueId должен быть уникальным, инвариантные для культуры строчные
        // буквы в комбинации с версией сериализатора. Одно пространство для записи и считывания кастомных
        // данных
        List<T> TryAddCustomData<T>(String uniqueId, List<T> customData) where T : class;

        // 2. Считывание конфигурации:
        bool TryGetLocalChangeSet(string hostName, NameComponent[] serviceName, out SConfigPacket packet);
        /// <summary>
        /// The packet is returned through the out parameter; the bool result tells whether one was
        /// found.
        /// </summary>
        bool TryGetSharedChangeSet(string roleName, NameComponent[] serviceName, out SConfigPacket packet);

        // Получения статуса сервиса:
        bool TryGetServiceStatus(string name, out ServiceStatus status);
    }
}
