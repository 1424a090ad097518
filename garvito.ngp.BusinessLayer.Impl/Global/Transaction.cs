/*
 * Collects change packets in memory, one per Add, Remove, Modify, Include or Exclude call, in the
 * order the calls are made. It sends them to the repository manager in a single DoCommit call.
 * Subclasses give the packet kinds, how to pack one object and how to commit. The base class packs
 * parent–child relations itself and turns repository exceptions into business-layer ones.
 */
using System;
using System.Collections.Generic;
using garvito.ngp.Common;
using garvito.ru.InfraServer.Global;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    /// <summary>
    /// Implementation of a transaction (see description of the interface).
    /// T = type of objects the transaction can contain.
    /// M = type of repository manager.
    /// </summary>
	abstract class Transaction<M,T> : BusinessLayer.Global.ITransaction<T> where M : class where T : BusinessLayer.Global.IUnique
	{
		protected Robust<M> _mgr;
		/// <summary>
		/// Is emptied only by a successful commit, by Rollback or by Dispose.
		/// </summary>
		protected List<SPacket> _change;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="mgr">Repository manager instance.</param>
		public Transaction( Robust<M> mgr )
		{
			_mgr=mgr;
			_change=new List<SPacket>();
		}

		/// <summary>
		/// Interface implementation.
		/// See description of the interface for details.
		/// </summary>
		public BusinessLayer.Global.ITransaction<T> Add( T o )
		{
			// Which packet kind means "new" is decided by the subclass.
			_change.Add(Pack(o,ContentNew));
            return this;
		}

		/// <summary>
		/// Interface implementation.
		/// See description of the interface for details.
		/// </summary>
		public BusinessLayer.Global.ITransaction<T> Remove( T o )
		{
			_change.Add(Pack(o,ContentRemoved));
            return this;
		}

		/// <summary>
		/// Interface implementation.
		/// See description of the interface for details.
		/// </summary>
		public BusinessLayer.Global.ITransaction<T> Modify( T o )
		{
			_change.Add(Pack(o,ContentModified));
            return this;
		}
		/// <summary>
		/// Interface implementation.
		/// See description of the interface for details.
		/// </summary>
		public BusinessLayer.Global.ITransaction<T> Include( T parent, T child )
		{
			// Relation packets are packed by the base class and use only the ids of the two
			// objects.
			_change.Add(Pack(parent, child, EPackContent.RelationAdd));
            return this;
		}

		/// <summary>
		/// Interface implementation.
		/// See description of the interface for details.
		/// </summary>
		public BusinessLayer.Global.ITransaction<T> Exclude( T parent, T child )
		{
			_change.Add(Pack(parent, child, EPackContent.RelationRemove));
            return this;
		}

		/// <summary>
		/// Interface implementation.
		/// See description.
		/// </summary>
		public bool IsEmpty()
		{
			return _change.Count==0;
		}

		/// <summary>
		/// Interface implementation.
		/// See description of the interface for details.
		/// </summary>
        public BusinessLayer.Global.ITransaction<T> Commit()
		{
			// Commit does not check IsEmpty. An empty list is still handed to DoCommit.
			return Commit(string.Empty);
		}

		/// <summary>
		/// Interface implementation.
		/// See description of the interface for details.
		/// </summary>
        public BusinessLayer.Global.ITransaction<T> Commit( string comment )
		{
            _mgr.ExecuteMethod(mgr =>
                                {
                                    DoCommit(mgr, comment);
                                    // The list is cleared only after DoCommit returns, so if
                                    // DoCommit throws, the queued packets stay and can be
                                    // committed again or dropped by Rollback.
                                    _change.Clear();
                                },
                            e =>
                            {
                                // The subclass hook runs before the mapping. Types are matched
                                // exactly, so an exception derived from one of these types becomes
                                // a RepositoryError.
                                ProcessError(e);
                                if (e.GetType() == typeof(XTheIdIsNotUnique)) throw new BusinessLayer.Global.TheIdIsNotUnique( ); else
                                if (e.GetType() == typeof(XDoesNotExist)) throw new BusinessLayer.Global.DoesNotExist( e.Message ); else
                                if (e.GetType() == typeof(XRecursion)) throw new BusinessLayer.Global.Recursion( ); else
                                if (e.GetType() == typeof(XNothingToCommit)) throw new BusinessLayer.Global.NothingToCommit( ); else
            throw new BusinessLayer.Global.RepositoryError( e.Message );
                            });
            // Returns the same transaction, which can be filled again and committed again after a
            // successful commit.
            return this;
		}

		/// <summary>
		/// Interface implementation.
		/// See description of the interface for details.
		/// </summary>
		public void Rollback()
		{
			_change.Clear();
		}

		protected abstract EPackContent ContentModified { get; }

		protected abstract EPackContent ContentNew { get; }

		protected abstract EPackContent ContentRemoved { get; }

		protected abstract void DoCommit(M mgr, string comment);

		/// <summary>
		/// By default nothing is done. Subclasses can override this to react before the exception
		/// is mapped.
		/// </summary>
		protected virtual void ProcessError( Exception e )
		{
		}

		protected abstract SPacket Pack( T o, EPackContent content );

		protected SPacket Pack(T p, T c, EPackContent content)
		{
            SPacket packet = default(SPacket);
		    // Each id is passed as the 16 bytes of ToByteArray.
		    var parent = new ru.Notification.Guid(p.Id.ToByteArray());
		    var child = new ru.Notification.Guid(c.Id.ToByteArray());
			var rel = new SRelation(parent, child);
			packet.SetRelation(rel, content);
			return packet;
		}

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed;

        /// <summary>
        /// The disposing flag is not read. The first call drops any pending changes without
        /// committing them, and later calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                Rollback(); // clear transaction
                _disposed = true;
            }
        }

        #endregion
	}
}
