/*
 * Base class for notifiers. It holds the display name, display id, activation flag, host and
 * notifier type. It raises DisplayNameChanged or IsActivatedChanged only when the name or the flag
 * actually changes. Subclasses supply Name, PeerId, GetSettings and Test, and only they can set
 * Host.
 */
namespace garvito.ngp.BusinessLayer.Impl {
    using System;
    using Drarerex.Ngp.BusinessLayer.Configuration;
    using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;

    internal abstract class NotifierBase : INotifier {
        #region Constructors

        protected NotifierBase() {
        }

        #endregion

        #region Implementation of INotifier

        public virtual event EventHandler DisplayNameChanged;

        public abstract string Name { get; }

        /// <summary>
        /// Uses ordinal string inequality, so assigning the same text twice raises the event once,
        /// and a change to or from null counts as a change.
        /// </summary>
        public virtual string DisplayName {
            get { return _displayName; }
            set {
                if (_displayName != value) {
                    _displayName = value;
                    OnDisplayNameChanged();
                }
            }
        }

        /// <summary>
        /// Unlike DisplayName, changing the id raises no event.
        /// </summary>
        public virtual string DisplayId {
            get { return _displayId; }
            set { _displayId = value; }
        }

        public abstract string PeerId { get; }

        public virtual event EventHandler IsActivatedChanged;

        public virtual bool IsActivated {
            get { return _isActivated; }
            set {
                if (_isActivated != value) {
                    _isActivated = value;
                    OnActivatedChanged();
                }
            }
        }

        public NotifierType Type {
            get { return _type; }
            set { _type = value; }
        }

        public IHost Host {
            get { return _host; }

            protected set { _host = value; }
        }

        public virtual void Update() {
        }

        public abstract ISettings GetSettings();

        public abstract IDisposable Test(params object[] parameters);

        #endregion

        #region Fields

        private string _displayName;
        private string _displayId;
        private bool _isActivated;
        private IHost _host;
        private NotifierType _type;

        #endregion

        #region Methods

        /// <summary>
        /// Copies the delegate to a local first, so a handler removed between the null check and
        /// the call cannot cause a NullReferenceException.
        /// </summary>
        protected void OnActivatedChanged() {
            var e = IsActivatedChanged;
            if (e != null) {
                e(this, EventArgs.Empty);
            }
        }

        protected void OnDisplayNameChanged() {
            var e = DisplayNameChanged;
            if (e != null) {
                e(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
