using System;

namespace garvito.ngp.Application
{
    /// <summary>
    /// Marks the factory of an application that a host process creates by the application's name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class NgpApplicationAttribute : Attribute
    {
        public string ApplicationName { get; set; }
        public bool IsLicensed { get; set; }
    }

    /// <summary>
    /// Creates the main object of an application from its configuration, in the application's container.
    /// </summary>
    public abstract class ServiceFactoryBase<TService, TConfiguration> where TService : BaseCorbaService
    {
        protected abstract TService CreateInstance(IContainerNamed container, string objectId, TConfiguration configuration);
    }
}
