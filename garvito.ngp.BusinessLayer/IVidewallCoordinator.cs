/*
 * Declares the videowall coordinator: a started flag, wall registration with an IVideowallImpl,
 * and enumeration of walls, with events for wall and coordinator status changes.
 */
using System.ComponentModel;
using System;
using System.Collections.Generic;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer {
    /// <summary>
    /// IComponent is already inherited through INamedComponent, so listing it again adds nothing.
    /// </summary>
    public interface IVidewallCoordinator : INamedComponent, IComponent,
        IPermissionsHolder {
        bool IsCoordinatorStarted {
            get;
        }

        /// <summary>
        /// Returns an IDisposable registration handle for the wall.
        /// </summary>
        IDisposable RegisterWall(
            int ppid,
            string name,
            string descriptiveName,
            VideowallStatusDesc status,
            IVideowallImpl wall );

        IEnumerable<VideowallInfo> EnumerateWalls();

        event EventHandler<VideowallStatusEventArgs> VideowallStatusChanged;
        event EventHandler CoordinatorStatusChanged;
    }
}
